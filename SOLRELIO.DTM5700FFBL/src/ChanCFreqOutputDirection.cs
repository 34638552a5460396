/*
 * Runs the wizard page for the FO_DIR item. On entry and on re-entry it reads FO_DIR from the
 * device. If no object is stored under "ProcessAbort", it loads the result into the matching data
 * item, then enables the widgets and the Next button. On Next it writes the user's FO_DIR value
 * back, and the write callback queues either the fault-action page or AbortPage before invoking
 * the wizard's callback. Every device call is asynchronous, so each completion lambda checks
 * Controller and Wizard again before using them.
 */
using System.Collections.ObjectModel;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// MethodPage class for Channel C Frequency Output method
    /// </summary>
    public class ChanCFreqOutputDirection : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the ChanCFreqOutputDirection class
        /// </summary>
        public ChanCFreqOutputDirection(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Enter call back event handling
        /// </summary>
        public override void Enter()
        {
            // Enter does not call base.Enter. The read is its only setup, and the Next button is
            // set from the read callback once data has arrived.
            ReadFrequencyOutputDirection();
        }

        /// <summary>
        /// OnNext call back event handling
        /// </summary>
        /// <param name="callback">Load next callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // With no controller nothing is written and callback is not invoked, so no next page
            // is loaded from here.
            if (Controller == null)
            {
                return;
            }

            DataItem freqDirectionItem = Controller.GetItem("FO_DIR");
            // The write uses the item's UserValue. If the item or that value is missing, the
            // method logs and returns without writing or invoking callback.
            if (freqDirectionItem == null || freqDirectionItem.UserValue == null)
            {
                _Log.Error("ChanCFreqOutputDirection :: OnNext : freqDirectionItem or  freqDirectionItem.UserValue is Null.");
                return;
            }

            ItemValueCollection valueToWrite = new ItemValueCollection();
            valueToWrite.Add(new ItemValue("FO_DIR", freqDirectionItem.UserValue));

            // The lambda runs when the device write completes. The callback is invoked only from
            // inside it, so the wizard moves on only once the outcome is known.
            Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal, OperationMode = OperationMode.Online },
                                valueToWrite, (WriteResponse writeResponse) =>
            {
                // The page may have been torn down while the write was pending, so both references
                // are checked again before use.
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("ChanCFreqOutputDirection :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                    return;
                }

                // A failed write still advances the wizard, but to AbortPage instead of the next
                // configuration step.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("ChanCFreqOutputDirection :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                    Wizard.AddMethodPage("AbortPage");                    
                    callback();
                    return;
                }

                // On success the fault-action page is queued as the next step. ReEnter removes it
                // again if the user comes back to this page.
                Wizard.AddMethodPage("ChanCFreqFaultActionPage");
                callback();
            });
        }

        /// <summary>
        /// ReEnter call back event handling
        /// </summary>
        public override void ReEnter()
        {            
            // Drops the fault-action page that an earlier Next queued, then re-reads FO_DIR so the
            // widget shows the device's current value again.
            Wizard.RemovePage("ChanCFreqFaultActionPage");
            ReadFrequencyOutputDirection();
        }

        /// <summary>
        /// This method is used to Read Frequency Output Direction
        /// </summary>
        private void ReadFrequencyOutputDirection()
        {
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Clear();
            itemCollection.Add(new Item("FO_DIR"));

            // The read runs online and carries the controller's SessionID. The lambda handles the
            // response when the read completes.
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online },
                                    itemCollection, (ReadResponse readResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("ChanCFreqOutputDirection :: ReadFrequencyOutputDirection : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }

                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("ChanCFreqOutputDirection :: ReadFrequencyOutputDirection : Read is Failed, Response code : {0}", readResponse.Status.Code));
                    return;
                }

                // Results are applied only when no "ProcessAbort" object is stored. Otherwise
                // neither the widgets nor the Next button are changed here.
                object processAbort = Controller.GetObject("ProcessAbort");
                if (processAbort == null)
                {
                    // Each result is matched to a data item by its Name and passed to it through
                    // SetDeviceValue. Null results and names with no item are skipped.
                    foreach (ItemValueResult itemValueResult in (Collection<ItemValueResult>)readResponse.ResultCollection)
                    {
                        if (itemValueResult != null && Controller != null)
                        {
                            DataItem widgetControl = Controller.GetItem((itemValueResult).Name);
                            if (widgetControl != null)
                            {
                                widgetControl.SetDeviceValue(itemValueResult);
                            }
                        }
                    }
                    // Widgets and Next are enabled only after a successful read, so OnNext starts
                    // from values that were loaded from the device.
                    Wizard.IsWidgetEnabled = true;
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                }
            });
        }
    }
}
