/*
 * Returns the block named by the CMTB target and actual parameters to automatic mode when the
 * matrix-data method is aborted, starting the change as soon as the page is entered. Only Cancel
 * is offered while the change runs. On failure the page shows the "not able to set auto" text and
 * enables Next; on success it shows the cancel text and offers Finish. The visible text is chosen
 * by name among three StaticTextBlock controls.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Device;
namespace SOLRELIO.DTM5700FFBL
{
    public class ReturnEnterMatrixDataCMToAutoMode : MethodPage
    {
        private ILogger _Logger;
        public ReturnEnterMatrixDataCMToAutoMode(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        public override void Enter()
        {
            // With no controller the page is left as it is and no mode change is attempted.
            if (Controller == null)
            {
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockMode != null)
            {
                changeBlockMode.ChangeToAutoServiceMode((resultCallback) =>
                                                                            {
                                                                                // If the page was closed while the mode change ran,
                                                                                // nothing is shown.
                                                                                if (Controller == null || Wizard == null)
                                                                                {
                                                                                    return;
                                                                                }
                                                                                // On failure the in-progress text is hidden and the
                                                                                // failure text shown, and Next is offered so the
                                                                                // user can move on.
                                                                                if (resultCallback == false)
                                                                                {
                                                                                    _Log.Error("ReturnCMToAutoMode :: Enter : Failed to write Measurement TB target value", LogType.FileOnly);
                                                                                    HideOrShowControl("Returntoautomode", false);
                                                                                    HideOrShowControl("NotAbleToSetAuto", true);
                                                                                    HideOrShowControl("CancelPage", false);

                                                                                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                                                                                    return;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Success leaves only the cancel text visible and
                                                                                    // offers Finish.
                                                                                    HideOrShowControl("Returntoautomode", false);
                                                                                    HideOrShowControl("NotAbleToSetAuto", false);
                                                                                    HideOrShowControl("CancelPage", true);
                                                                                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                                                                                    return; 
                                                                                }
                                                                            }, DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
            else
            {
                HideOrShowControl("Returntoautomode", false);
                HideOrShowControl("NotAbleToSetAuto", false);
                HideOrShowControl("CancelPage", true);
                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
            }
        }

        /// <summary>
        /// Toggles the visibility of a named StaticTextBlock. A missing control, or one of another
        /// type, is ignored, so a renamed control silently stays as it was.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock Text = control as StaticTextBlock;
                if (Text != null)
                {
                    Text.Visible = status;
                }
            }
        }
    }
}
