/*
 * Runs the wizard page for the FO_FLT_ACT and FO_FLT_LEV items. Entering reads both from the
 * device. If no "ProcessAbort" object is stored, it loads the results into their data items and
 * offers Finish. Next first asks the controller whether invalid hot items exist, and if so it
 * clears every queued page and goes to AbortPage. Otherwise it disables the buttons, writes both
 * user values in one request, and queues the scaling page or AbortPage from the write callback.
 * ReEnter removes the scaling page that an earlier Next queued, and OnBack resets the button to
 * Next.
 */
using System;
using System.Collections.ObjectModel;

using SOLRELIO.Controls;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// MethodPage class for  Frequency Output Fault Action method
    /// </summary>
    public class ChanCFreqOutputFaultAction : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the ChanCFreqOutputFaultAction class
        /// </summary>
        public ChanCFreqOutputFaultAction(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Enter call back event handling
        /// </summary>
        public override void Enter()
        {
            // Enter only starts the read. Finish is offered from the read callback once values are
            // loaded.
            ReadFrequencyOutputFaultAction();
        }

        /// <summary>
        /// OnNext call back event handling
        /// </summary>
        /// <param name="callback">Load next callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // No controller means no write and no callback, so the wizard stays on this page.
            if (Controller == null)
            {
                return;
            }

            //Added to ensure that no Invalid Hot Items Exist
            bool isInvalidHotItemsExist = Controller.IsInValidHotItemsExist();
            // When invalid hot items exist, RemoveAllPages drops every queued step before
            // AbortPage is added, so the abort page is what follows.
            if (isInvalidHotItemsExist)
            {
                //remove all the old Pages
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("AbortPage");
                callback();
                return;
            }

            DataItem freqFaultAcItem = Controller.GetItem("FO_FLT_ACT");
            // Both items must have a user value. A missing one is logged and Next returns with the
            // buttons unchanged and callback not invoked.
            if (freqFaultAcItem == null || freqFaultAcItem.UserValue == null)
            {
                _Log.Error("ChanCFreqOutputFaultAction :: OnNext : freqFaultAcItem or  freqFaultAcItem.UserValue is Null.");
                return;
            }

            DataItem freqFaultLevItem = Controller.GetItem("FO_FLT_LEV");
            if (freqFaultLevItem == null || freqFaultLevItem.UserValue == null)
            {
                _Log.Error("ChanCFreqOutputFaultAction :: OnNext : freqFaultLevItem or  freqFaultLevItem.UserValue is Null.");
                return;
            }

            // The buttons are disabled before the asynchronous write so Next cannot be pressed
            // again while the write is pending.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemValueCollection valueToWrite = new ItemValueCollection();
            // Both values go in one write request, so the callback below sees a single status for
            // the pair.
            valueToWrite.Add(new ItemValue("FO_FLT_ACT", freqFaultAcItem.UserValue));
            valueToWrite.Add(new ItemValue("FO_FLT_LEV", freqFaultLevItem.UserValue));

            Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal, OperationMode = OperationMode.Online },
                                valueToWrite, (WriteResponse writeResponse) =>
            {
                // The page may be gone by the time the write completes, so both references are
                // checked again.
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("ChanCFreqOutputFaultAction :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.");
                    return;
                }

                // On an error the wizard still advances, to AbortPage. Unlike the hot-item path,
                // pages that are already queued are not removed here.
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("ChanCFreqOutputFaultAction :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                    Wizard.AddMethodPage("AbortPage");                    
                    callback();
                    return;
                }
                // On success the scaling page is queued as the next step. ReEnter removes it again
                // if the user returns here.
                Wizard.AddMethodPage("ChanCFreqScalingPage");                
                callback();
            });
        }

        /// <summary>
        /// ReEnter call back event handling
        /// </summary>
        public override void ReEnter()
        {
            // After the base re-entry handling, this removes the scaling page queued by an earlier
            // Next and sets Finish, the same state the read callback sets. No new read is made on
            // re-entry.
            base.ReEnter();
            Wizard.RemovePage("ChanCFreqScalingPage");
            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
        }

        /// <summary>
        /// OnBack call back event handling
        /// </summary>
        public override void OnBack()
        {
            // Going back runs the base back handling first, then shows the Next button.
            base.OnBack();
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// This method is used to read the Frequency Output Fault Action
        /// </summary>
        private void ReadFrequencyOutputFaultAction()
        {
            // Both fault items are requested in one read, and the callback applies whichever
            // results come back.
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Clear();
            itemCollection.Add(new Item("FO_FLT_ACT"));
            itemCollection.Add(new Item("FO_FLT_LEV"));

            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online },
                                    itemCollection, (ReadResponse readResponse) =>
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("ChanCFreqOutputFaultAction :: ReadFrequencyOutputFaultAction : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }

                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("ChanCFreqOutputFaultAction :: ReadFrequencyOutputFaultAction : Read is Failed, Response code : {0}", readResponse.Status.Code));
                    return;
                }

                // Results are applied only when no "ProcessAbort" object is stored. Otherwise the
                // page is left as it is.
                object processAbort = Controller.GetObject("ProcessAbort");
                if (processAbort == null)
                {
                    // Each result is handed by Name to the matching data item through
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
                    Wizard.IsWidgetEnabled = true;
                    // The button shows Finish once the data is loaded, while OnNext still queues
                    // the scaling page after a successful write.
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
            });

        }
    }
}
