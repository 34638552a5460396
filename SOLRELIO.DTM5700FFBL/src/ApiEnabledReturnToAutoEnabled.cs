/*
 * Finishes the enable flow on Next by returning the block to auto if an earlier page took it out
 * of service. When DeviceMode equals Service, it hides the enabled label, shows the auto-mode
 * label, removes APIReturnToAutoModePage from the abort methods, and starts
 * ChangeToAutoServiceMode. Its result either queues NotAbleToSetAUTO or simply calls callback. For
 * any other integer mode it queues MethodCompletePage and calls callback.
 */
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Delegates;

namespace SOLRELIO.DTM5700FFBL
{    
    /// <summary>
    /// This class handles the PM TB control mode Return to auto mode
    /// </summary>
    class ApiEnabledReturnToAutoEnabled : MethodPage
    {

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger</param>
        public ApiEnabledReturnToAutoEnabled(ILogger logger)
            : base(logger)
        { _Logger = logger; }
        #endregion

        #region Private Members

        /// <summary>
        /// Callback method _CallBack
        /// </summary>
        private LoadNextCallback _CallBack;
        /// <summary>
        /// Logger instance _Logger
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
                _Log.Error("ApiEnabledReturnToAutoEnabled:OnNext:Controller is null", LogType.FileOnly);
                return;
            }
            // The buttons stay disabled after this point; only callback moves the wizard on.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            int result;
            // When DeviceMode is null, or its text is not an integer, OnNext ends without adding a
            // page or calling callback.
            object variableValue = Controller.GetObject("DeviceMode");
            if (variableValue == null)
                return;
            bool conversionResult = int.TryParse(variableValue.ToString(), out result);

            if (conversionResult == true)
            {
                // Service is stored by APIEnableOption before the out-of-service flow, which is
                // what makes a restore to auto necessary here.
                if (result == (int)DeviceMode.Service)
                {
                    HideOrShowControl("api_isEnabled_label_method", false);
                    HideOrShowControl("api_Enable_AutoModelabel_method", true);
                    // The abort method registered by APIToEnableOutOfServiceMode is removed before
                    // the restore, so aborting afterwards does not run APIReturnToAutoModePage's
                    // restore as well.
                    Wizard.RemoveAbortMethod("APIReturnToAutoModePage");
                    // The target and actual mode parameter names come from DeviceBlockConfigParam
                    // enum descriptions and follow the completion delegate.
                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                        changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                        {
                            // Rechecked because the delegate runs after OnNext has returned.
                            if (Controller == null || Wizard == null)
                                return;

                            if (!resultCallback)
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                Wizard.AddMethodPage("NotAbleToSetAUTO");
                                callback();
                                return;
                            }

                            else
                            {
                                // Success adds no page; callback advances the wizard to whatever
                                // is already queued.
                                callback();
                                return;
                            }
                        }
                        , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    return;
                }
                else
                {
                    // A non-Service mode, such as the Auto stored by APIEnableOption's
                    // direct-write path, needs no restore, so the method completes.
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                    return;
                }
            }
        }
        #endregion

        /// <summary>
        /// Acts only on an existing StaticTextBlock with this name; other control types and unknown
        /// names are ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl innerControl = Controller.GetControl(name);
            if (innerControl != null)
            {
                StaticTextBlock staticText = innerControl as StaticTextBlock;
                if (staticText != null)
                {
                    staticText.Visible = status;
                }
            }
        }

    }
}
