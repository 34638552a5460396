/*
 * Finishes the disable flow on Next by returning the block to auto when an earlier page took it
 * out. With DeviceMode equal to Service, it swaps the visible labels, removes
 * APIReturnToAutoModePage from the abort methods, and calls
 * ChangeBlockModeStatus.ChangeToAutoServiceMode. A failure queues NotAbleToSetAUTO, while a
 * success calls callback without adding a page. Any other integer mode queues MethodCompletePage.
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
    /// This class handles the PM TB control mode Return to auto mode- Disable option
    /// </summary>
    class ApiDisableReturnToAutoEnabled : MethodPage
    {

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger</param>
        public ApiDisableReturnToAutoEnabled(ILogger logger) : base(logger)
        { _Logger = logger; }
        #endregion

        #region Private Members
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
                _Log.Error("ApiDisableReturnToAutoEnabled:OnNext:Controller is null", LogType.FileOnly);
                return;
            }
            // Buttons are disabled first and are not re-enabled here, so the wizard moves on only
            // through callback.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            int result;
            // A null DeviceMode, or text that does not parse as an integer, ends OnNext with no
            // page added and callback not called.
            object variableValue = Controller.GetObject("DeviceMode");
            if (variableValue == null)
                return;
            bool conversionResult = int.TryParse(variableValue.ToString(), out result);

            if (conversionResult == true)
            {
                if (result == (int)DeviceMode.Service)
                {
                    HideOrShowControl("api_isDisabled_method", false);
                    HideOrShowControl("api_Disable_AutoModelabel_method", true);
                    // Removing the abort method before restoring auto means an abort from here on
                    // does not start a second return to auto.
                    Wizard.RemoveAbortMethod("APIReturnToAutoModePage");
                    // ChangeToAutoServiceMode receives the completion delegate and the target and
                    // actual mode parameter names from DeviceBlockConfigParam descriptions.
                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                        changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                        {
                            // The completion runs after OnNext has returned, so both references
                            // are rechecked.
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
                                // On success no page is added; callback alone advances the wizard.
                                callback();
                                return;
                            }
                        }
                        , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    return;
                }
                else
                {
                    // Auto, stored by APIDisableOption on its direct-write path, or any other
                    // non-Service mode means no restore is needed, so the method completes.
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                    return;
                }

            }
        }
        #endregion

        /// <summary>
        /// Changes visibility only when the named control exists and is a StaticTextBlock; anything
        /// else is ignored.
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
