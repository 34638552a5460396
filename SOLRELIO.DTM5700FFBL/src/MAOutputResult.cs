/*
 * Holds the pages that follow the mA output entry page in the loop test. MAOutputResult reads the
 * device's actual current and shows it in a formatted message, and its Next goes back to the entry
 * page for another pass. MAOutputExit writes the fixed current and the simulate flag back to 0,
 * then ends on the complete page or the bad-status page. EntermAoutputValue checks a value the
 * user typed and writes it with simulation on. It goes to the result page, the invalid-value page
 * or the bad-status page. InValidValue sends the user back to the edit page. The pages pass
 * control only through page names queued on the wizard and the device items MAO_FIXED_CURRENT,
 * MAO_SIMULATE and MAO_ACTUAL_CURRENT.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// On Enter => Read MA Output
    /// </summary>
    public class MAOutputResult : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="logger"></param>
        public MAOutputResult(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        public override void Enter()
        {
            // Without a controller, no read starts and the buttons keep their previous state.
            if (Controller == null)
            {
                return;
            }

            // Next stays disabled until the actual current has been read and shown. Any failure
            // below leaves it disabled.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemCollection itemCol = new ItemCollection();
            // MAO_ACTUAL_CURRENT is the output the device reports, as opposed to the fixed value
            // written on the entry or edit page.
            itemCol.Add(new Item("MAO_ACTUAL_CURRENT"));

            // High priority and the controller's session ID are used here, while the entry and
            // exit writes use low priority.
            Controller.ReadAsync(new OperationContext()
            {
                SessionID =Controller.SessionID,
                OperationMode = OperationMode.Offline,
                Priority = Core.Priorities.High
            },
            itemCol,
            delegate(Client.ReadResponse readResponse)
            {
                // The page may have been closed while the read was pending. The response is then
                // dropped.
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                // A missing response is logged and the page stays with Next disabled.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("MAOutputResult :: Enter : readResponse or  readResponse.ResultCollection is Null.", LogType.Application);
                    return;
                }

                // A failed read is logged with its status code, and Next stays disabled.
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("MAOutputResult :: Enter : Read is Failed , Response code : {0}", readResponse.Status.Code.ToString()), LogType.Application);
                    return;
                }

                // Picks the first result named MAO_ACTUAL_CURRENT. It is null if the device
                // returned no result with that name.
                ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "MAO_ACTUAL_CURRENT").FirstOrDefault();
                if (itemValueResult == null || itemValueResult.Value == null)
                {
                    _Log.Error("MAOutputResult :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.Application);
                    return;
                }

                // Assemble the string
                string mAOutputString = Controller.ResourceProvider.GetString("ao1_fixed_label");

                // The message text comes from the ao1_fixed_label resource. Without it, nothing is
                // shown and Next stays disabled.
                if (string.IsNullOrEmpty(mAOutputString))
                {
                    _Log.Error("MAOutputResult :: Enter : mAOutputString is Null.", LogType.Application);
                    return;
                }

                // The resource is used as a format string, with the value placed at {0}. For
                // example, a resource "Output {0} mA" and a value of 12.5 give "Output 12.5 mA".
                mAOutputString = string.Format(mAOutputString, itemValueResult.Value);

                // A missing MAOutputmsg control stops the update and leaves Next disabled.
                IControl control = Controller.GetControl("MAOutputmsg");
                if (control == null)
                {
                    _Log.Error("MAOutputResult :: Enter : Failed to get the control mAOutputString ", LogType.Application);
                    return;
                }
                // If the control is not a StaticTextBlock, no text is set, but Next is still
                // enabled below.
                StaticTextBlock textBlock = control as StaticTextBlock;
                if (textBlock != null && !string.IsNullOrEmpty(mAOutputString))
                {
                    // Set the Text to Control
                    textBlock.SetLabelText(mAOutputString);
                }

                // Reached only after a successful read with a value, so Next always follows a
                // shown or formatted result.
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });
        }

        /// <summary>
        /// On Next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller, no page is queued and the callback is not called.
            if (Controller == null)
            {
                return;
            }

            // Clearing the queue first means the entry page is the only one queued. This is what
            // loops the test back to the entry page.
            Wizard.RemoveAllPages();

            if (Wizard == null)
            {
                _Log.Error("MAOutputResult :: OnNext : Wizard is null.", LogType.Application);
                return;
            }

            // The entry page's Enter then removes the stale result page and resets the buttons for
            // the next pass.
            Wizard.AddMethodPage("mAOutputEntryPage");
            callback();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class MAOutputExit : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="logger"></param>
        public MAOutputExit(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller, nothing is written and the wizard does not move.
            if (Controller == null)
            {
                return;
            }

            // Writing 0 to both items ends the simulated output before the method is reported
            // complete.
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("MAO_FIXED_CURRENT", 0));
            itemValueCollection.Add(new ItemValue("MAO_SIMULATE", 0));

            Controller.WriteAsync(new OperationContext()
            {
                OperationMode = OperationMode.Offline,
                Priority = Core.Priorities.Low,
            }, itemValueCollection,
            delegate(Client.WriteResponse writeResponse)
            {
                // The response is dropped if the page was closed during the write.
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                // Check Null
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    // A missing response is only logged, and the callback is never called, so the
                    // wizard stays on this page.
                    _Log.Error("MAOutputExit: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.Application);

                    return;
                }

                // Status is error
                if (StatusCode.IsError(writeResponse.Status))
                {
                    // Log
                    _Log.Error(String.Format("MAOutputExit :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code.ToString()), LogType.Application);

                    //Next will be bad Status Page
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    // A failed reset goes to the bad-status page rather than the complete page.
                    callback();
                    return;
                }

                // Show the Next Page
                Wizard.AddMethodPage("MethodCompletePage");
                // The complete page is reached only when the reset write succeeded.
                callback();

            });
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class EntermAoutputValue : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="logger"></param>
        public EntermAoutputValue(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller, nothing is checked or written.
            if (Controller == null)
            {
                return;
            }

            // Any hot item the controller reports as invalid sends the user to the bad-status page
            // before the value is even read.
            bool hotItemsExist = Controller.IsInValidHotItemsExist();

            if (hotItemsExist)
            {
                Wizard.RemoveAllPages();

                if (Wizard == null)
                {
                    _Log.Error("EntermAoutputValue :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }

                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }

            // MAO_FIXED_CURRENT holds the value the user typed on the edit page, in its UserValue.
            DataItem maoFixedCurrent = Controller.GetItem("MAO_FIXED_CURRENT");
            if (maoFixedCurrent == null || maoFixedCurrent.UserValue == null)
            {
                _Log.Error("EntermAoutputValue: OnNext: maoFixedCurrent or maoFixedCurrent.UserValue is Null.", LogType.Application);
                return;
            }

            float floatval;

            // Text that is not a number, such as "abc", is logged and the page stays put without
            // navigating.
            if (!float.TryParse(maoFixedCurrent.UserValue.ToString(), out floatval))
            {
                _Log.Error(string.Format("EntermAoutputValue: OnNext: Failed to TryParse the object {0}", maoFixedCurrent.UserValue.ToString()), LogType.Application);
                return;
            }

            // Only 0 or a value from 1 to 23 inclusive is accepted. For example, 0 and 23 pass,
            // while 0.5 and 24 go to the invalid-value page. NaN fails both comparisons and is not
            // 0, so it is also rejected.
            if ((!(floatval <= 23) || !(floatval >= 1)) && floatval != 0)
            {
                // The queue is cleared so that the invalid-value page is the only page queued
                // next.
                Wizard.RemoveAllPages();

                if (Wizard == null)
                {
                    _Log.Error("EntermAoutputValue :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }

                Wizard.AddMethodPage("InValidValuePage");
                callback();
                return;
            }

            // Disable the Widget
            Wizard.IsWidgetEnabled = false;
            ItemValueCollection itemValCollection = new ItemValueCollection();
            // The user's original UserValue object is written, not the parsed float.
            itemValCollection.Add(new ItemValue("MAO_FIXED_CURRENT", maoFixedCurrent.UserValue));
            itemValCollection.Add(new ItemValue("MAO_SIMULATE", 1));

            // This write sets a session ID but no priority, unlike the entry page's writes.
            Controller.WriteAsync(new OperationContext()
            {
                OperationMode = OperationMode.Offline,
                SessionID = Controller.SessionID
            }, itemValCollection,
            delegate(Client.WriteResponse writeResponse)
            {
                // The response is dropped if the page was closed during the write.
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                // Check Null
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    // A missing response is only logged. The widget stays disabled and the
                    // callback is not called.
                    _Log.Error("EntermAoutputValue: OnNext: writeResponse or writeResponse.ResultCollection is Null.", LogType.Application);
                    return;
                }

                // Status is not error
                if (!StatusCode.IsError(writeResponse.Status))
                {
                    // On success, any queued pages are cleared so that the result page alone
                    // follows.
                    Wizard.RemoveAllPages();
                    if (Wizard != null)
                    {
                        // Show the Next Page
                        Wizard.AddMethodPage("mAOutputResultPage");
                        callback();
                    }
                    // Return here so that the failure steps below run only for an error status.
                    return;
                }
                // Log
                _Log.Error(String.Format("EntermAoutputValue: OnNext: Write is Failed : Response code : {0}", writeResponse.Status.Code.ToString()), LogType.Application);

                //Next will be bad Status Page
                Wizard.AddMethodPage("BadStatusAbortPage");
                // On failure the bad-status page is added without clearing the queue first.
                callback();

            });
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class InValidValue : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="logger"></param>
        public InValidValue(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Clears the queue so that the edit page alone comes next, which lets the user enter a
            // new value.
            Wizard.RemoveAllPages();

            if (Wizard == null)
            {
                _Log.Error("InValidValue :: OnNext : Wizard is null.", LogType.Application);
                return;
            }

            // Set the Next Page, As MeterVerEnterAoutputPage
            Wizard.AddMethodPage("mAOutputEditPage");
            callback();
        }
    }
}
