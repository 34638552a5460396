/*
 * A wizard page that, when Next is pressed, writes 2 to FD_SIMULATE if Continue was set, or ends
 * the method if Cancel was set. Enter turns on the widget and the Next button. The write completes
 * asynchronously, and the status of the FD_SIMULATE result picks the page. An error status clears
 * the queue and adds a simulation-specific abort page. Any other status clears the queue and adds
 * the simulation enable page. A missing response or entry, or unset buttons, lead to the generic
 * bad-status abort page.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    public class EnableAlertSimulation : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">the logger</param>
        public EnableAlertSimulation(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Nothing happens without a wizard. Otherwise the widget and the Next button are turned on
        /// at every entry.
        /// </summary>
        public override void Enter()
        {
            if (Wizard == null)
                return;
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// A missing controller, wizard or bindable item collection is logged, and OnNext returns
        /// without calling back.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {

            if (Controller == null)
            {
                _Log.Error("EnableAlertSimulation:OnNext: Controller Not Found, Controller is null", LogType.Application);
                return;
            }
            if (Wizard == null)
            {
                _Log.Error("EnableAlertSimulation::OnNext: Wizard is null", LogType.Application);
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
            DataItemCollection bindableItemCollection = Controller.BindableItemCollection;
            if (bindableItemCollection == null)
            {
                _Log.Error("EnableAlertSimulation:OnNext:Failed to navigate, BindableItemCollection is null", LogType.Application);
                return;
            }
            // Only an exact "True" counts as pressed. Continue is checked first, so it wins if
            // both buttons are set.
            if (bindableItemCollection.Contains("btn_Continue") && bindableItemCollection["btn_Continue"].UserValue != null && bindableItemCollection["btn_Continue"].UserValue.ToString() == "True")
            {
                var itemValueCollection = new ItemValueCollection();
                itemValueCollection.Add(new ItemValue("FD_SIMULATE", 2));
                // The write uses normal priority and no explicit operation mode, and the page is
                // chosen only once its response handler runs.
                Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal }, itemValueCollection, alertWriteResponse =>
                {
                    // A null response or result collection, or a controller that is null when the
                    // reply comes back, goes to the generic abort page without logging.
                    if (alertWriteResponse == null || alertWriteResponse.ResultCollection == null || Controller == null)
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    if (alertWriteResponse.ResultCollection.Contains("FD_SIMULATE"))
                    {
                        // An error status clears the queued pages before adding
                        // SimulateBadStatusAbortPage. The other abort paths in this method add
                        // BadStatusAbortPage to the existing queue.
                        if (StatusCode.IsError(alertWriteResponse.ResultCollection["FD_SIMULATE"].StatusCode))
                        {
                            _Log.Error("EnableAlertSimulation::OnNext:Failed to write Alert Condition value", LogType.Application);
                            Wizard.RemoveAllPages();
                            if (Wizard == null)
                            {
                                _Log.Error("EnableAlertSimulation :: OnNext : Wizard is null.", LogType.Application);
                                return;
                            }
                            Wizard.AddMethodPage("SimulateBadStatusAbortPage");
                            callback();
                        }
                        else
                        {
                            // Any status that is not an error, not only a good one, is taken as a
                            // successful enable.
                            if (Wizard == null)
                                return;
                            Wizard.RemoveAllPages();
                            if (Wizard == null)
                            {
                                _Log.Error("EnableAlertSimulation :: OnNext : Wizard is null.", LogType.Application);
                                return;
                            }
                            Wizard.AddMethodPage("AlertSimulationEnablePage");
                            callback();
                        }
                    }
                    else
                    {
                        // A reply without an FD_SIMULATE entry is treated as a failed write.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();

                    }
                });
            }
            else if (bindableItemCollection.Contains("btn_cancel") && bindableItemCollection["btn_cancel"].UserValue != null && bindableItemCollection["btn_cancel"].UserValue.ToString() == "True")
            {
                // Cancel writes nothing. The queue is cleared and only the completion page is
                // added.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("EnableAlertSimulation :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
            }
            else
            {
                // When neither button reads "True", the case is logged as missing controls and
                // sent to the generic abort page.
                _Log.Error("EnableAlertSimulation::OnNext:Cannot Find Controls", LogType.Application);
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
            }
        }
    }
}
