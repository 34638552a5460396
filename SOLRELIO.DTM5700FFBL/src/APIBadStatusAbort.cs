/*
 * Handles the page shown after a failed write. On Next it reads the DeviceMode value stored on the
 * controller. When that value equals DeviceMode.Service, it swaps the visible message for the
 * auto-mode label and asks ChangeBlockModeStatus to return the block to auto, then queues
 * NotAbleToSetAUTO or MethodCompletePage from the asynchronous result. Any other integer mode
 * queues MethodCancelledPage at once. The wizard moves on only when callback is invoked, so each
 * branch that adds a page also calls it.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// This is the Bad status Abort method.
    /// </summary>
    class APIBadStatusAbort : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public APIBadStatusAbort(ILogger logger)
            : base(logger)
        {
            // The logger is also kept in a field so it can be handed to ChangeBlockModeStatus;
            // this page's own logging goes through _Log.
            _Logger = logger;
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Logger instance _Logger
        /// </summary>
        private ILogger _Logger;
        #endregion

        #region OnNext
        /// <summary>
        /// OnNext function includes the page logic
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("APIBadStatusAbort:OnNext: Controller Not Found, Controller is null", LogType.FileOnly);
                return;
            }
            // DeviceMode is stored by earlier pages: the option pages set Service before the
            // out-of-service flow and Auto before a direct write. A null value ends OnNext without
            // calling callback.
            object variableValue = Controller.GetObject("DeviceMode");
            if (variableValue == null)
                return;
            int result;
            // The value is parsed from its string form, so a boxed int 2 and the string "2" both
            // convert; text that is not an integer skips both branches and callback is not called.
            bool conversionResult = int.TryParse(variableValue.ToString(), out result);

            if (conversionResult == true)
            {
                if (result == (int)DeviceMode.Service)
                {
                    HideOrShowControl("BadStatusAbortMessage", false);
                    HideOrShowControl("API_AutoModelabel_BadStatusAbort_method", true);
                    // ChangeToAutoServiceMode receives the completion delegate plus the target and
                    // actual mode parameter names, taken from the DeviceBlockConfigParam enum
                    // descriptions.
                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                        changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {
                        // The completion runs later, so Controller and Wizard are checked again;
                        // if either is null it returns without navigating.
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
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback();
                            return;
                        }

                    }
                    , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    // Navigation is left to the completion delegate, so OnNext returns here
                    // without calling callback itself.
                    return;
                }
                else
                {
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback();
                    return;
                }
            }

        }
        #endregion

        /// <summary>
        /// Sets visibility only when the named control exists and is a StaticTextBlock; a missing
        /// name or any other control type is ignored without error.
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
