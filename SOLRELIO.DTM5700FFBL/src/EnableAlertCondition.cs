/*
 * A wizard page that, when Next is pressed, writes 1 to SIMULATE_ALERT_CONDITION if Continue was
 * set, or ends the method if Cancel was set. Enter turns on the widget and the Next button. The
 * write completes asynchronously, and the status of its single result entry picks the page. An
 * error status or a missing entry leads to the bad-status abort page. A good status clears the
 * queued pages and adds the enable confirmation page. A status that is neither error nor good also
 * leads to the abort page.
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
    public class EnableAlertCondition : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">the logger</param>
        public EnableAlertCondition(ILogger logger)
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
        /// without calling back, so no page is added.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {

            if (Controller == null)
            {
                _Log.Error("EnableAlertCondition::OnNext: Controller Not Found, Controller is null", LogType.Application);
                return;
            }
            if (Wizard == null)
            {
                _Log.Error("EnableAlertCondition::OnNext: Wizard is null", LogType.Application);
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
            DataItemCollection bindableItemCollection = Controller.BindableItemCollection;
            if (bindableItemCollection == null)
            {
                _Log.Error("EnableAlertCondition::OnNext:Failed to navigate, BindableItemCollection is null", LogType.Application);
                return;
            }
            // The comparison is exact and case-sensitive, so only "True" counts as pressed.
            // Continue is tested before Cancel and wins if both are set.
            if (bindableItemCollection.Contains("btn_Continue") && bindableItemCollection["btn_Continue"].UserValue != null && bindableItemCollection["btn_Continue"].UserValue.ToString() == "True")
            {
                var itemValueCollection = new ItemValueCollection();
                // The 1 written here is a non-zero value, which AlertConditionGetFlow routes to
                // the disable flow on the next visit.
                itemValueCollection.Add(new ItemValue("SIMULATE_ALERT_CONDITION", 1));
                Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal }, itemValueCollection, alertWriteResponse =>
                {
                    // A null response or result collection, or a controller that is null when the
                    // reply comes back, goes to the abort page without logging.
                    if (alertWriteResponse == null || alertWriteResponse.ResultCollection == null || Controller == null)
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    if (alertWriteResponse.ResultCollection.Contains("SIMULATE_ALERT_CONDITION"))
                    {
                        if (StatusCode.IsError(alertWriteResponse.ResultCollection["SIMULATE_ALERT_CONDITION"].StatusCode))
                        {
                            _Log.Error("EnableAlertCondition::OnNext:Failed to write Alert Condition value", LogType.Application);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        // Only a good status confirms the write. A status that is neither error
                        // nor good falls to the else branch and is aborted.
                        if (StatusCode.IsGood(alertWriteResponse.ResultCollection["SIMULATE_ALERT_CONDITION"].StatusCode))
                        {
                            Wizard.RemoveAllPages();
                            if (Wizard == null)
                            {
                                _Log.Error("EnableAlertCondition :: OnNext : Wizard is null.", LogType.Application);
                                return;
                            }
                            Wizard.AddMethodPage("AlertConditionEnablePage");
                            callback();
                        }
                        else
                        {
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();

                        }
                    }
                    else
                    {
                        // A reply without a SIMULATE_ALERT_CONDITION entry counts as a failed
                        // write.
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                    }
                });
            }
            else if (bindableItemCollection.Contains("btn_cancel") && bindableItemCollection["btn_cancel"].UserValue != null && bindableItemCollection["btn_cancel"].UserValue.ToString() == "True")
            {
                // Cancel writes nothing. The queued pages are cleared and only the completion page
                // is added.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("EnableAlertCondition :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
            }
            else
            {
                // When neither button reads "True", the case is logged as missing controls and
                // sent to the bad-status abort page.
                _Log.Error("EnableAlertCondition::OnNext:Cannot Find Controls", LogType.Application);
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
            }
        }
    }
}
