/*
 * Handles the yes/no choice that mirrors CMDisableOption but with "CM_EN" set to true. Enter
 * enables the wizard widgets and sets Next. OnNext reads "btn_Yes" and "btn_No" from
 * Controller.BindableItemCollection. On Yes with a stored "DeviceMode", that value becomes
 * DeviceMode.Service and CM_EnableDeviceOutOfServicePage is queued. On Yes without one,
 * DeviceMode.Auto is stored and "CM_EN" is written directly, with the write result picking
 * CMIsEnabledFlowPage or BadStatusAbortPage. No completes the method, and neither choice cancels
 * it.
 */
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Delegates;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    internal class CMEnableOption : MethodPage
    {
        public CMEnableOption(ILogger logger) : base(logger)
        {

        }

        /// <summary>
        /// Invoked when a Method Wizard Page is entered or refreshed.
        /// </summary>
        public override void Enter()
        {
            if (Wizard == null)
            {
                return;
            }
            /// Wizard Cancel button is set to be disabled by default, set the button to be enabled.
            Wizard.IsWidgetEnabled = true;
            // Sets Next so that the OnNext handler below can be reached.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

        }

        /// <summary>
        /// Action method when the Next button is clicked.
        /// </summary>
        /// <param name="callback">Callback after the navigation has set.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("CMEnableOption:OnNext:Controller is null", LogType.FileOnly);
                return;
            }
            // Only the presence of a stored value matters here; its content is overwritten in
            // either Yes branch.
            object? deviceMode = Controller.GetObject("DeviceMode");
            DataItemCollection? dataItems = Controller.BindableItemCollection;
            // No item collection means no button state to read; returns without invoking callback.
            if (dataItems == null)
            {
                _Log.Error("CMEnableOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.FileOnly);
                return;
            }

            // Exact string match against "True"; checked before "btn_No", so Yes takes precedence
            // if both are set.
            if (dataItems.Contains("btn_Yes") && dataItems["btn_Yes"].UserValue != null && dataItems["btn_Yes"].UserValue.ToString() == "True")
            {
                if (deviceMode != null)
                {
                    // CMEnabledReturnToAutoEnabled later tests for this Service value to decide
                    // whether a return to auto is attempted.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                    Wizard.AddMethodPage("CM_EnableDeviceOutOfServicePage");
                    callback.Invoke();
                    return;
                }
                else
                {
                    // Auto stored here means the return-to-auto pages complete directly instead of
                    // calling ChangeToAutoServiceMode.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                    ItemValueCollection itemIn = new ItemValueCollection();
                    itemIn.Add(new ItemValue("CM_EN", true));
                    // Low-priority single write; the next page is chosen only when the response
                    // delegate runs.
                    OperationContext options = new OperationContext() { Priority = Priorities.Low };
                    Controller.WriteAsync(options, itemIn, delegate (WriteResponse? apiWriteResponse)
                    {
                        if (Wizard == null || Controller == null)
                            return;

                        // Unlike the disable side, a null response or result set returns without a
                        // log entry; callback is not invoked either way.
                        if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null )
                            return;

                        // Both an error status and a missing "CM_EN" result lead to
                        // BadStatusAbortPage.
                        if (apiWriteResponse.ResultCollection.Contains("CM_EN"))
                        {
                            if (StatusCode.IsError(apiWriteResponse.ResultCollection["CM_EN"].StatusCode))
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                Wizard.AddMethodPage("BadStatusAbortPage");
                                callback.Invoke();
                                return;
                            }
                            else
                            {
                                Wizard.AddMethodPage("CMIsEnabledFlowPage");
                                callback.Invoke();
                                return;
                            }
                        }
                        else
                        {
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback.Invoke();
                            return;
                        }
                    });
                }
            }
            else if (dataItems.Contains("btn_No") && dataItems["btn_No"].UserValue != null && dataItems["btn_No"].UserValue.ToString() == "True")
            {
                // No leaves "CM_EN" unchanged and completes the method.
                Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }
            else
            {
                // Neither button reads "True", or their items are missing.
                _Log.Error("CMEnableOption::OnNext:Cannot find controls.", LogType.FileOnly);
                Wizard.AddMethodPage("MethodCancelledPage");
                callback.Invoke();
            }
        }
    }
}
