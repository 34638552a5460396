/*
 * Runs the landing page of the mA output loop test, where the user either picks a fixed current to
 * simulate or leaves the test. Enter resets the wizard for a new pass. OnNext keeps the callback,
 * reads the radio items through selectMaOutput, and passes a value or a navigation keyword to
 * mAOutputLoopValue. For 4 or 20 mA it writes that value with simulation switched on. When the
 * device write completes, the stored callback moves on to the result page or the bad-status page.
 * The edit and exit choices queue their page and move on at once.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// 
    /// </summary>
    public class MAOutputEntry : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        private LoadNextCallback _Callback;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public MAOutputEntry(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Setup the Method
        /// </summary>
        public override void Enter()
        {
            // Without a controller the page is left as it is and no buttons are set.
            if (Controller == null)
            {
                return;
            }

            // navigation buttons
            Wizard.IsWidgetEnabled = true;
            // Takes out any result page left over from an earlier pass, so that only the page
            // added after this pass's write is queued.
            Wizard.RemovePage("mAOutputResultPage");
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
            // Registers AbortmAOutputLoopTest by name as the abort action. The page class of that
            // name sets the fixed current and the simulate flag back to 0.
            Wizard.AddAbortMethod("AbortmAOutputLoopTest", true);
        }

        /// <summary>
        /// On Next
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Stored in a field because the write-completion delegate in mAOutputLoopValue needs
            // it after OnNext has returned.
            _Callback = callback;

            // Returns 1 to 4. The value 4 is the fallback when none of the three radio items reads
            // "True".
            int raidoButton = selectMaOutput();

            // Cases 1 and 2 send the numeric text that is written as the fixed current. Cases 3
            // and 4 send keywords that mAOutputLoopValue checks for before it writes anything.
            switch (raidoButton)
            {
                case 1:
                    mAOutputLoopValue("4.0");
                    break;
                case 2:
                    mAOutputLoopValue("20.0");
                    break;
                case 3:
                    mAOutputLoopValue("EntermAOutput");
                    break;
                case 4:
                    mAOutputLoopValue("ExitPage");
                    break;
                // Any other value returns without calling the callback, so the wizard stays on
                // this page.
                default:
                    return;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="maoFixedCurrent"></param>
        void mAOutputLoopValue(string maoFixedCurrent)
        {
            // An empty or null argument is logged and nothing else happens: no page is queued and
            // the callback is not called.
            if (string.IsNullOrEmpty(maoFixedCurrent))
            {
                _Log.Error("MAOutputEntry :: mAOutputLoopValue : maFixedCurrent string is Null", LogType.Application);
                return;
            }

            // The keywords are compared exactly, so any other string, such as "4.0", is treated as
            // a current to write.
            if (maoFixedCurrent == "EntermAOutput")
            {
                // Set the Next Page, As MeterVerEnterAoutputPage
                Wizard.AddMethodPage("mAOutputEditPage");
                _Callback();
            }
            else if (maoFixedCurrent == "ExitPage")
            {
                // Set the Next Page, As MeterVerExitMethodPage
                Wizard.AddMethodPage("mAOutputExitPage");
                _Callback();
            }
            else
            {
                // Disable the Widget
                Wizard.IsWidgetEnabled = false;

                // Writes the chosen current as text, e.g. "20.0", together with MAO_SIMULATE = 1.
                // This asks the device to hold its output at that value.
                ItemValueCollection itemValCollection = new ItemValueCollection();
                itemValCollection.Add(new ItemValue("MAO_FIXED_CURRENT", maoFixedCurrent));
                itemValCollection.Add(new ItemValue("MAO_SIMULATE", 1));

                // The write is offline and low priority. The delegate runs later, when the write
                // completes, and only then does navigation happen.
                Controller.WriteAsync(new OperationContext()
                {
                    OperationMode = OperationMode.Offline,
                    Priority = Core.Priorities.Low
                },
                itemValCollection,
                delegate(Client.WriteResponse writeResponse)
                {
                    // The page may have been torn down while the write was pending. In that case
                    // the response is dropped silently.
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    // Check Null
                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        // A missing response is only logged. The widget stays disabled and the
                        // callback is never called.
                        _Log.Error("MAOutputEntry: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.Application);

                        return;
                    }

                    // Status is error
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        // Log
                        _Log.Error(String.Format("MAOutputEntry :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code.ToString()), LogType.Application);

                        //Next will be bad Status Page
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        // The callback is called after the bad-status page is queued, so the
                        // wizard goes there rather than to the result page.
                        _Callback();
                        return;
                    }

                    // Show the Next Page
                    Wizard.AddMethodPage("mAOutputResultPage");
                    _Callback();

                });
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        int selectMaOutput()
        {
            // The radio items are checked in a fixed order and the first whose UserValue text
            // equals "True" wins. For example, if both rdb_4ma and rdb_20ma read "True", the
            // result is 1.
            DataItem maoFixedCurrent4ma = Controller.GetItem("rdb_4ma");
            if (maoFixedCurrent4ma != null && maoFixedCurrent4ma.UserValue != null && maoFixedCurrent4ma.UserValue.ToString() == "True")
            {
                return 1;
            }

            DataItem maoFixedCurrent20ma = Controller.GetItem("rdb_20ma");
            if (maoFixedCurrent20ma != null && maoFixedCurrent20ma.UserValue != null && maoFixedCurrent20ma.UserValue.ToString() == "True")
            {
                return 2;
            }

            DataItem maoFixedCurrentOther = Controller.GetItem("rdb_other");
            if (maoFixedCurrentOther != null && maoFixedCurrentOther.UserValue != null && maoFixedCurrentOther.UserValue.ToString() == "True")
            {
                return 3;
            }

            // Reached when no item is selected or an item is missing. OnNext then treats this as
            // the exit choice.
            return 4;
        }

    }

}
