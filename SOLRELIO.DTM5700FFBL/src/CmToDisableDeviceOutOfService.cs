/*
 * On Next, runs two chained asynchronous steps. First it calls
 * ChangeBlockModeStatus.ChangeToOOSMode with the device TB target and actual parameter names. Only
 * if that succeeds does it write "CM_EN" as false. A failed mode change queues NotAbleToSetOOS. A
 * successful one registers "CMReturnToAutoModePage" as an abort method, after which the write
 * result picks CM_IsDisabledFlowPage or BadStatusAbortPage. The navigation callback is invoked
 * from whichever step ends the flow.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Device;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Delegates;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    internal class CMToDisableDeviceOutOfService : MethodPage
    {
        private bool _Result = false;
        private bool value;
        /// <summary>
        /// Logger given to ChangeBlockModeStatus; page errors use the inherited _Log.
        /// </summary>
        ILogger _Logger;

        public CMToDisableDeviceOutOfService(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Action method when the Next button is clicked.
        /// </summary>
        /// <param name="callback">Callback after the navigation has set.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Any null here returns before the mode change, without invoking callback.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("CMToDisableDeviceOutOfService:OnNext:Controller not found, Controller is null", LogType.FileOnly);
                return;
            }

            // Set before any asynchronous work starts.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
            {
                // First step. Its bool result decides whether the "CM_EN" write below happens at
                // all.
                changeBlockModeStatus.ChangeToOOSMode(delegate (bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                        Wizard.AddMethodPage("NotAbleToSetOOS");
                        callback.Invoke();
                    }
                    else
                    {
                        // Registered as soon as the mode change succeeds and before the write
                        // starts, so it is in place on both the CM_IsDisabledFlowPage and
                        // BadStatusAbortPage paths. CMDisabledReturnToAutoEnabled removes it
                        // again.
                        Wizard.AddAbortMethod("CMReturnToAutoModePage", true);

                        ItemValueCollection itemIn = new ItemValueCollection();
                        itemIn.Add(new ItemValue("CM_EN", false));
                        OperationContext options = new OperationContext() { Priority = Priorities.Low };
                        // Second step, nested so that it starts only after the mode change has
                        // succeeded.
                        Controller.WriteAsync(options, itemIn, delegate (WriteResponse apiWriteResponse)
                        {
                            if (Wizard == null || Controller == null)
                                return;

                            // Logged and ended without invoking callback; the abort method added
                            // above stays registered.
                            if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null)
                            {
                                _Log.Error("CMToDisableDeviceOutOfService:OnNext: apiWriteResponse or Controller is null", LogType.FileOnly);
                                return;
                            }

                            // A missing "CM_EN" result is handled like an error status: both go to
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
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
        }
    }
}
