/*
 * A wizard page that, when Next is pressed, either writes 0 to SIMULATE_ALERT_CONDITION or ends
 * the method, depending on which button the user set. Enter turns on the widget and the Next
 * button. OnNext reads the button states from the controller's bindable items. Continue starts an
 * asynchronous write, and its result chooses between the disable confirmation page and the
 * bad-status abort page. Cancel clears the queued pages and adds the completion page. If neither
 * button is set, the abort page is added. Each page added is followed by the callback.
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
    public class DisableAlertCondition : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">the logger</param>
        public DisableAlertCondition(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Nothing happens when no wizard is attached. Otherwise the widget and the Next button are
        /// turned on each time the page is entered.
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
        /// without invoking the callback.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {

            if (Controller == null)
            {
                _Log.Error("DisableAlertCondition::OnNext: Controller Not Found, Controller is null", LogType.Application);
                return;
            }
            if (Wizard == null)
            {
                _Log.Error("DisableAlertCondition::OnNext: Wizard is null", LogType.Application);
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
            DataItemCollection bindableItemCollection = Controller.BindableItemCollection;
            if (bindableItemCollection == null)
            {
                _Log.Error("DisableAlertCondition:OnNext:Failed to navigate, BindableItemCollection is null", LogType.Application);
                return;
            }
            // A button counts as pressed only when its UserValue is non-null and its string form
            // is exactly "True". Continue is tested first, so if both buttons read "True", the
            // write runs and Cancel is ignored.
            if (bindableItemCollection.Contains("btn_Continue") && bindableItemCollection["btn_Continue"].UserValue != null && bindableItemCollection["btn_Continue"].UserValue.ToString() == "True")
            {
                var itemValueCollection = new ItemValueCollection();
                itemValueCollection.Add(new ItemValue("SIMULATE_ALERT_CONDITION", 0));
                
                // The page choice and the callback happen only inside the write's response
                // handler. The 0 written here is the value AlertConditionGetFlow maps to the
                // simulation note page.
                Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal }, itemValueCollection, apiWriteResponse =>
                {
                    // A null response or result collection, or a controller that is null when the
                    // reply arrives, goes straight to the abort page without a log entry.
                    if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null || Controller == null)
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }
                    if (apiWriteResponse.ResultCollection.Contains("SIMULATE_ALERT_CONDITION"))
                    {
                        if (StatusCode.IsError(apiWriteResponse.ResultCollection["SIMULATE_ALERT_CONDITION"].StatusCode))
                        {
                            _Log.Error("DisableAlertCondition::OnNext:Failed to write Alert Condition value", LogType.Application);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        // On success the queued pages are cleared first, so the confirmation page
                        // is the only one left ahead. The abort paths add their page without
                        // clearing.
                        Wizard.RemoveAllPages();
                        if (Wizard == null)
                        {
                            _Log.Error("EnableAlertCondition :: OnNext : Wizard is null.", LogType.Application);
                            return;
                        }
                        Wizard.AddMethodPage("AlertConditionDisablePage");
                        callback();
                        return;
                    }
                    // A response with no SIMULATE_ALERT_CONDITION entry is treated as a failed
                    // write.
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                });
            }
            else if (bindableItemCollection.Contains("btn_cancel") && bindableItemCollection["btn_cancel"].UserValue != null && bindableItemCollection["btn_cancel"].UserValue.ToString() == "True")
            {
                // Cancel writes nothing. The queue is cleared and only the completion page
                // remains.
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
                // sent to the abort page.
                _Log.Error("DisableAlertCondition::OnNext:Cannot Find Controls", LogType.Application);
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
            }
        }
    }
}
