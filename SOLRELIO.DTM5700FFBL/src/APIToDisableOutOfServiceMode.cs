/*
 * On Next, takes the block out of service and then writes PM_EN = false. The two asynchronous
 * steps are chained. ChangeToOOSMode's completion either queues NotAbleToSetOOS, or registers
 * APIReturnToAutoModePage as the abort method and starts the write. The write's completion then
 * picks BadStatusAbortPage or APIisDisabledFlowPage. Action buttons are disabled while this runs,
 * and each outcome branch adds one page and calls callback.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// This class handles PM TB control mode not Auto page- Disable
    /// </summary>
    class APIToDisableOutOfServiceMode : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger</param>
        public APIToDisableOutOfServiceMode(ILogger logger) : base(logger)
        {
            // The logger is kept so it can be passed to ChangeBlockModeStatus.
            _Logger = logger;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Boolean variable _Result
        /// </summary>
        private bool _Result = false;
        /// <summary>
        /// Boolean variable
        /// </summary>
        private bool value = false;
        /// <summary>
        /// Logger _Logger
        /// </summary>
        private ILogger _Logger;
        #endregion

        #region OnNext
        /// <summary>
        /// Onnext function
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
             if (Controller == null || Wizard == null)
             {
                _Log.Error("APIToDisableOutOfServiceMode:OnNext: Controller Not Found, Controller is null", LogType.FileOnly);
                return;
            }

            // Buttons are disabled before the first asynchronous step and are not re-enabled here;
            // the wizard advances only through callback.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // ChangeToOOSMode receives the completion delegate and the target and actual mode
            // parameter names from the DeviceBlockConfigParam descriptions.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
                changeBlockModeStatus.ChangeToOOSMode(delegate(bool resultCallback)
            {
                // Rechecked because this delegate runs after OnNext has returned.
                if (Controller == null || Wizard == null)
                    return;
                
                // If the mode change fails, PM_EN is not written and no abort method is
                // registered.
                if (!resultCallback)
                {
                    _Log.Error("APIToDisableOutOfServiceMode::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                    Wizard.AddMethodPage("NotAbleToSetOOS");
                    callback();
                    return;
                }
                // The abort method is registered only once the block is out of service.
                // APIReturnToAutoModePage's Enter restores auto when DeviceMode is Service, and
                // ApiDisableReturnToAutoEnabled removes it again before its own restore.
                Wizard.AddAbortMethod("APIReturnToAutoModePage", true);
                ItemValueCollection PMEnableParam = new ItemValueCollection();
                PMEnableParam.Add(new ItemValue(DeviceVariables.PM_EN, false));
                // The PM_EN write is nested in the mode-change completion, so it starts only after
                // a successful change.
                Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, PMEnableParam,
                    delegate(WriteResponse apiWriteResponse)
                    {
                        if (Wizard == null || Controller == null)
                            return;

                        // A null response is treated as a failure.
                        if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null)
                        {
                            _Log.Error("APIToDisableOutOfServiceMode :: OnNext : apiWriteResponse or apiWriteResponse.ResultCollection is Null", LogType.FileOnly);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }

                        // Only a good PM_EN status leads to APIisDisabledFlowPage; an error status
                        // or a missing PM_EN entry leads to BadStatusAbortPage.
                        if (apiWriteResponse.ResultCollection.Contains(DeviceVariables.PM_EN))
                        {
                            if (StatusCode.IsError(apiWriteResponse.ResultCollection[DeviceVariables.PM_EN].StatusCode))
                            {
                                _Log.Error("APIToDisableOutOfServiceMode::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                Wizard.AddMethodPage("BadStatusAbortPage");
                                callback();
                                return;
                            }
                            Wizard.AddMethodPage("APIisDisabledFlowPage");
                            callback();
                            return;
                        }
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    });
            }
            , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());

        }
        #endregion
    }
}
