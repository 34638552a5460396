/*
 * Runs the page that shows and sets the FO_SRC_VAR item. Enter disables the buttons and reads
 * FO_SRC_VAR. It turns the read value into display text through the device configuration's enum
 * label and the resource provider, and writes a sentence containing that text into the
 * "CurrentFreqOut" static text. It then loads the result into its data item and offers Next. Next
 * writes the user's FO_SRC_VAR value. On success it clears all queued pages before queuing
 * "ChanCFreqOutputDirectionPage", which the direction page's own OnNext extends further.
 */
using System.Collections.ObjectModel;
using System.Linq;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Delegates;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// MethodPage class for Channel C Frequency Output method
    /// </summary>
    public class ChannelCFreqOutputSource : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the ChannelCFreqOutputSource class
        /// </summary>
        public ChannelCFreqOutputSource(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Enter call back event handling
        /// </summary>
        public override void Enter()
        {
            // Without a controller nothing is read and the buttons keep their current state.
            if (Controller == null)
            {
                return;
            }

            // The buttons stay disabled until the read has been applied. Every early return in the
            // callback leaves them disabled.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item("FO_SRC_VAR"));
            
            // The read runs online with the controller's SessionID. All display and widget updates
            // happen in its callback.
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online },
                                    itemCollection, (ReadResponse readResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("ChannelCFreqOutputSource :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }

                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("ChannelCFreqOutputSource :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code));                
                    return;
                }

                // The result is picked by name with LINQ. FirstOrDefault gives null when no result
                // is named FO_SRC_VAR, and that is logged like a null value.
                ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == @"FO_SRC_VAR").FirstOrDefault();
                if (itemValueResult == null || itemValueResult.Value == null)
                {
                    _Log.Error("ChannelCFreqOutputSource :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                    return;
                }

                // Controller.Device is dereferenced here, so it must be non-null by the time the
                // read completes.
                if (Controller != null && Controller.Device.ResourceProvider != null && Wizard != null)
                {
                    // The block below runs only when no "ProcessAbort" object is stored. Otherwise
                    // the else branch just logs.
                    object processAbort = Controller.GetObject("ProcessAbort");
                    if (processAbort == null)
                    {
                        // The raw value's text and the item name select an enum label from the
                        // device configuration. The resource provider then resolves that label to
                        // display text. An empty result stops the callback before any widget is
                        // changed.
                        string enumText = Controller.ResourceProvider.GetString(Controller.Device.FDADeviceConfiguration.GetEnumLabel(itemValueResult.Name, itemValueResult.Value.ToString()));
                        if (string.IsNullOrEmpty(enumText))
                        {
                            _Log.Error("ChannelCFreqOutputSource :: Enter : enumText string is Null.");
                            return;
                        }

                        // The resolved text is inserted in quotes into a fixed sentence about the
                        // source variable.
                        string details = string.Format("'Frequency Output Source Variable' is set to '{0}'.", enumText);
                        IControl widget = Controller.GetControl("CurrentFreqOut");
                        if (widget == null)
                        {
                            _Log.Error("ChannelCFreqOutputSource :: Enter : Failed to get the Control");
                            return;
                        }

                        // The label is set only when the control is a StaticTextBlock. Any other
                        // control type is left unchanged and the callback carries on.
                        StaticTextBlock emphasisTextBlock = widget as StaticTextBlock;
                        if (emphasisTextBlock != null && !string.IsNullOrEmpty(details))
                        {
                            emphasisTextBlock.SetLabelText(details);
                        }

                        // After the label is set, each result is passed to the data item of the
                        // same name. Null results and names with no item are skipped.
                        foreach (var result in (Collection<ItemValueResult>)readResponse.ResultCollection)
                        {
                            if (result != null && Controller != null)
                            {
                                DataItem widgetControl = Controller.GetItem((result).Name);
                                if (widgetControl != null)
                                {
                                    widgetControl.SetDeviceValue(result);
                                }
                            }
                        }
                        // Widgets and Next are enabled only once the label and the data item have
                        // both been updated.
                        Wizard.IsWidgetEnabled = true;
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    }
                    else
                    {
                        _Log.Error("ChannelCFreqOutputSource :: Enter : Controller or Controller.Device or Wizard is Null.");
                    }
                }
            });
        }

        /// <summary>
        /// OnNext call back event handling
        /// </summary>
        /// <param name="callback">Load next callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // The write needs the item's UserValue. If it is missing, this logs and returns
            // without writing or invoking callback.
            DataItem maSourceItem = Controller.GetItem("FO_SRC_VAR");
            if (maSourceItem == null || maSourceItem.UserValue == null)
            {
                _Log.Error("ChannelCFreqOutputSource :: OnNext : maSourceItem or  maSourceItem.UserValue is Null.");
                return;
            }

            // Widgets are disabled for the write; the button state is not changed here.
            Wizard.IsWidgetEnabled = false;
           
            ItemValueCollection valueToWrite = new ItemValueCollection();
            valueToWrite.Add(new ItemValue("FO_SRC_VAR", maSourceItem.UserValue));

            // The next page is chosen in the completion lambda once the write status is known.
            Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal, OperationMode = OperationMode.Online },
                                valueToWrite, (WriteResponse writeResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("ChannelCFreqOutputSource :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                    return;
                }

                // A failed write queues AbortPage and moves on, without clearing pages queued
                // earlier.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("ChannelCFreqOutputSource :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                    Wizard.AddMethodPage("AbortPage");                    
                    callback();
                    return;
                }
                //remove all the old Pages
                Wizard.RemoveAllPages();
                // Because RemoveAllPages has just run, the direction page follows with no
                // earlier-queued pages ahead of it. Callback is invoked only inside this guard.
                if (Wizard != null)
                {
                    Wizard.AddMethodPage("ChanCFreqOutputDirectionPage");                    
                    callback();
                }
            });
        }
    }
}
