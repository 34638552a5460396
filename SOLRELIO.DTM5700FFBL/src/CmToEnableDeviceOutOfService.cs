/*
 * On Next, it chains two asynchronous steps, just as CMToDisableDeviceOutOfService does. First,
 * ChangeBlockModeStatus.ChangeToOOSMode is called with the device TB target and actual parameter
 * names. Only after that succeeds is "CM_EN" written as true. A failed mode change queues
 * NotAbleToSetOOS. On success, "CMReturnToAutoModePage" is registered as an abort method, and the
 * write result chooses CMIsEnabledFlowPage or BadStatusAbortPage. Each path that finishes invokes
 * the navigation callback once.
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
    internal class CMToEnableDeviceOutOfService : MethodPage
    {
        private bool _Result = false;
        private bool value;
        /// <summary>
        /// Passed to ChangeBlockModeStatus; this page's own log lines use _Log.
        /// </summary>
        ILogger _Logger;

        public CMToEnableDeviceOutOfService(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Action method when the Next button is clicked.
        /// </summary>
        /// <param name="callback">Callback after the navigation has set.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns before any mode change if Controller, its Device or Wizard is missing.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("CMToEnableDeviceOutOfService:OnNext: Controller Not Found, Controller is null", LogType.FileOnly);
                return;
            }

            // Next is set before the asynchronous steps begin.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
            {
                // The mode change gates the write: a false result stops the flow at
                // NotAbleToSetOOS.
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
                        // Added before the write so it is registered whichever page the write
                        // result leads to. CMEnabledReturnToAutoEnabled removes it later.
                        Wizard.AddAbortMethod("CMReturnToAutoModePage", true);

                        ItemValueCollection itemIn = new ItemValueCollection();
                        itemIn.Add(new ItemValue("CM_EN", true));
                        OperationContext options = new OperationContext() { Priority = Priorities.Low };
                        // Starts only inside the success branch of the mode change.
                        Controller.WriteAsync(options, itemIn, delegate (WriteResponse? apiWriteResponse)
                        {
                            if (Wizard == null || Controller == null)
                                return;

                            // A null response or result set returns silently, with no callback,
                            // leaving the abort method registered.
                            if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null)
                                return;

                            // An error status and a missing "CM_EN" result both route to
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
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
        }
    }
}
