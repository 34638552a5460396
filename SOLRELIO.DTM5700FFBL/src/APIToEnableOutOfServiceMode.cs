/*
 * On Next, takes the block out of service and then writes PM_EN = true, chaining the two
 * asynchronous steps. If the mode change fails, the page queues NotAbleToSetOOS and nothing is
 * written. Otherwise it registers APIReturnToAutoModePage as the abort method and starts the
 * write. The write's result then chooses APIisEnabledFlowPage for a good PM_EN status and
 * BadStatusAbortPage for anything else. Action buttons remain disabled throughout, and every
 * outcome branch adds a page before calling callback.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// This class handles PM TB control mode not Auto page
    /// </summary>
    class APIToEnableOutOfServiceMode : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger</param>
        public APIToEnableOutOfServiceMode(ILogger logger)
            : base(logger)
        {
            // Kept so the same logger can be handed to ChangeBlockModeStatus.
            _Logger = logger;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Boolean variable _Result
        /// </summary>
        private bool _Result = false;
        /// <summary>
        /// Boolean variable value
        /// </summary>
        private bool value = false;
        /// <summary>
        /// Logger _Logger
        /// </summary>
        private ILogger _Logger;

        #endregion
       
        #region OnNext
        /// <summary>
        /// OnNext function
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("APIToEnableOutOfServiceMode:OnNext: Controller Not Found, Controller is null", LogType.FileOnly);
                return;
            }

            // Disabling the buttons first means this page does not re-enable them; progress
            // depends on the asynchronous chain calling callback.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // The target and actual mode parameter names passed after the delegate come from
            // DeviceBlockConfigParam enum descriptions.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
                changeBlockModeStatus.ChangeToOOSMode(delegate(bool resultCallback)
            {
                // The completion runs after OnNext has returned, so Controller and Wizard are
                // checked again.
                if (Controller == null || Wizard == null)
                    return;
                
                if (!resultCallback)
                {
                    _Log.Error("APIToEnableOutOfServiceMode :: OnNext : Failed to write Device TB target value", LogType.FileOnly);
                    Wizard.AddMethodPage("NotAbleToSetOOS");
                    callback();
                    return;
                }

                // Registered only after the block has left auto, so the abort path
                // (APIReturnToAutoModePage) has something to restore;
                // ApiEnabledReturnToAutoEnabled removes it before its own restore.
                Wizard.AddAbortMethod("APIReturnToAutoModePage", true);
                ItemValueCollection PMEnableParam = new ItemValueCollection();
                PMEnableParam.Add(new ItemValue(DeviceVariables.PM_EN, true));
                // Starts only inside the successful mode-change branch; its own delegate decides
                // the next page.
                Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, PMEnableParam,
                    delegate(WriteResponse apiWriteResponse)
                    {
                        if (Wizard == null || Controller == null)
                            return;

                        // A null response is treated as a failure.
                        if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null )
                        {
                            _Log.Error("APIToEnableOutOfServiceMode :: OnNext:Failed to write Device TB target value", LogType.FileOnly);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback();
                            return;
                        }
                        
                        // Three cases: PM_EN with a good status goes to APIisEnabledFlowPage,
                        // PM_EN with an error status goes to BadStatusAbortPage, and a missing
                        // PM_EN goes to BadStatusAbortPage too.
                        if (apiWriteResponse.ResultCollection.Contains(DeviceVariables.PM_EN))
                        {
                            if (StatusCode.IsError(apiWriteResponse.ResultCollection[DeviceVariables.PM_EN].StatusCode))
                            {
                                _Log.Error("APIToEnableOutOfServiceMode :: OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                Wizard.AddMethodPage("BadStatusAbortPage");
                                callback();
                                return;
                            }
                            Wizard.AddMethodPage("APIisEnabledFlowPage");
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
