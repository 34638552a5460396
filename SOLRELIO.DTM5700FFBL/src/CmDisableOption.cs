/*
 * Offers a yes/no choice and routes on it. Enter enables the wizard widgets and sets the Next
 * button. OnNext reads the "btn_Yes" and "btn_No" user values from
 * Controller.BindableItemCollection. On Yes, an existing "DeviceMode" object is replaced with
 * DeviceMode.Service and the flow goes to CM_DisableDeviceOutOfServiceFlowPage. If no "DeviceMode"
 * is stored, it records DeviceMode.Auto, writes "CM_EN" as false directly and picks the next page
 * from the write result. No completes the method, and neither choice cancels it.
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
    internal class CMDisableOption : MethodPage
    {
        public CMDisableOption(ILogger logger) : base(logger)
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
            // Next must be the active button so that OnNext below is reached.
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
                _Log.Error("CMDisableOption:OnNext:Controller is null", LogType.FileOnly);
                return;
            }
            // Read before the item checks; only whether any value is stored decides the Yes
            // branch, not what the value is.
            object? deviceMode = Controller.GetObject("DeviceMode");
            DataItemCollection? dataItems = Controller.BindableItemCollection;
            // Without the item collection neither button can be read, so the method returns
            // without invoking callback.
            if (dataItems == null)
            {
                _Log.Error("CMDisableOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.FileOnly);
                return;
            }

            // A button counts as chosen only when its UserValue prints exactly "True", as a bool
            // true does. Yes is tested first, so it wins if both read "True".
            if (dataItems.Contains("btn_Yes") && dataItems["btn_Yes"].UserValue != null && dataItems["btn_Yes"].UserValue.ToString() == "True")
            {
                if (deviceMode != null)
                {
                    // This value is what CMDisabledReturnToAutoEnabled later compares with
                    // DeviceMode.Service before calling ChangeToAutoServiceMode.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                    Wizard.AddMethodPage("CM_DisableDeviceOutOfServiceFlowPage");
                    callback.Invoke();
                    return;
                }
                else
                {
                    // With no stored mode the write goes out directly. Auto recorded here makes
                    // the later return-to-auto pages skip the mode change.
                    Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                    ItemValueCollection itemIn = new ItemValueCollection();
                    itemIn.Add(new ItemValue("CM_EN", false));
                    // Single-item write at low priority; its response is handled in the delegate
                    // below.
                    OperationContext options = new OperationContext() { Priority = Priorities.Low };
                    Controller.WriteAsync(options, itemIn, delegate (WriteResponse? apiWriteResponse)
                    {
                        if (Wizard == null || Controller == null)
                            return;

                        // A null response or result set is logged, and the method ends without
                        // invoking callback.
                        if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null) 
                        {
                            _Log.Error("CMDisableOption:OnNext:Failed to navigate, apiWriteResponse or Controller is null", LogType.FileOnly);
                            return;
                        }

                        // A missing "CM_EN" result is handled like an error status, since both
                        // lead to BadStatusAbortPage. Only a non-error status reaches
                        // CM_IsDisabledFlowPage.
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
                                Wizard.AddMethodPage("CM_IsDisabledFlowPage");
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
                // No ends the method as completed without writing anything.
                Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }
            else
            {
                // Reached when neither button reads "True", including when their items are absent.
                _Log.Error("CMDisableOption::OnNext:Cannot find controls.", LogType.FileOnly);
                Wizard.AddMethodPage("MethodCancelledPage");
                callback.Invoke();
            }
        }
    }
}
