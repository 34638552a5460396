/*
 * Acts when the page is entered, not on Next. If DeviceMode holds DeviceMode.Service, it disables
 * the action buttons and asks ChangeBlockModeStatus to return the block to auto. When that
 * finishes, it toggles three static text labels to show success or failure and sets the Cancel
 * button state. Any other integer mode queues MethodCancelledPage and sets the Cancel state at
 * once. The out-of-service pages register this page as the wizard's abort method after the block
 * leaves auto, and the return-to-auto pages remove it before restoring auto themselves.
 */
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
    /// This class handles the Return to Auto mode ,aborthandling and error handling 
    /// </summary>
    public class APIReturnToAutoModePage : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger instance</param>
        public APIReturnToAutoModePage(ILogger logger)
            : base(logger)
        { _Logger = logger; }
        #endregion

        #region Private Members
        /// <summary>
        /// _Logger instance
        /// </summary>
        private ILogger _Logger;
     #endregion

        #region Enter
        /// <summary>
        /// Enter method
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("APIGetFlow:Enter: Controller is null", LogType.FileOnly);
                return;
            }
            int result;
            // A null DeviceMode, or one whose text does not parse as an integer, leaves the page
            // and its buttons unchanged.
            object variableValue = Controller.GetObject("DeviceMode");
            if (variableValue == null)
                return;

            bool conversionResult = int.TryParse(variableValue.ToString(), out result);

            if (conversionResult == true)
            {
                if (result == (int)DeviceMode.Service)
                {
                    // Buttons stay disabled while the asynchronous mode change is pending; the
                    // completion delegate sets the Cancel state in both outcomes.
                    Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                    // The mode change receives the completion delegate and the target and actual
                    // mode parameter names from the DeviceBlockConfigParam descriptions.
                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                        changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                        {
                            // The delegate runs later, so Controller and Wizard are rechecked
                            // before any control is touched.
                            if (Controller == null || Wizard == null)
                                return;
                            
                            if (!resultCallback)
                            {
                                _Log.Error("APIReturnToAutoModePage::Enter:Failed to write Device TB target value", LogType.FileOnly);
                                // On failure the pending and cancelled messages are hidden and the
                                // not-auto failure label is shown.
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", false);
                                HideOrShowControl("TB_blk_not_Auto_label_failed", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                            }
                            else
                            {
                                // On success the failure and pending labels are hidden and the
                                // MethodCancelled text is shown.
                                HideOrShowControl("TB_blk_not_Auto_label_failed", false);
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                                return;
                            }
                        }
                        , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    // Enter does nothing more here; the visible outcome comes from the completion
                    // delegate.
                    return;
                }
                else
                {
                    // No mode change is needed when DeviceMode is not Service, for example Auto
                    // stored by the option pages.
                    Wizard.AddMethodPage("MethodCancelledPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                }
            }
        }
        #endregion

        /// <summary>
        /// Changes visibility only for an existing StaticTextBlock with this name; other control
        /// types and unknown names are ignored.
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
