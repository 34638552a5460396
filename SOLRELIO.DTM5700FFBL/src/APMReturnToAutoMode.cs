/*
 * Returns the APM transducer block to automatic mode as soon as the page is entered. Enter
 * disables the action button and asks ChangeBlockModeStatus to switch to auto, using the APM
 * target and actual parameter names. On the result it shows either the failure message or the
 * cancel message, and hides the in-progress text either way. The action button stays disabled in
 * both outcomes.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    
    
    public class APMReturnToAutoMode : MethodPage
    {
        public APMReturnToAutoMode(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Change the TB target mode to Auto.
        /// </summary>
        public override void Enter()
        {
            if ((null == Controller) || (null == Controller.Device) || (null == Wizard))
            {
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // The target and actual parameter names passed below come from the descriptions of the
            // DeviceBlockConfigParam values.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            if (changeBlockModeStatus != null)
            {
                changeBlockModeStatus.ChangeToAutoServiceMode(resultCallback =>
                {
                    // The switch finishes asynchronously, so the page state is checked again
                    // before any control is touched.
                    if ((null == Controller) || (null == Wizard))
                    {
                        return;
                    }
                    if (resultCallback == false)
                    {
                        _Log.Error("APMReturnToAutoMode :: Enter : Failed to write APM TB target value", LogType.Application | LogType.FileOnly);
                        this.HideOrShowControl("Returntoautomode", false);

                        this.HideOrShowControl("NotAbleToSetAuto", true);
                        this.HideOrShowControl("CancelPage",false);

                        Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                        
                        return;
                    }

                    // On success the in-progress text is replaced by the cancel message.
                    this.HideOrShowControl("Returntoautomode", false);                   
                    this.HideOrShowControl("NotAbleToSetAuto", false);
                    this.HideOrShowControl("CancelPage", true);
                    Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Shows or hides a static text block by name. Names that are missing, or that belong to
        /// another control type, are ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock tBlock = control as StaticTextBlock;
                if (tBlock != null)
                {
                    tBlock.Visible = status;
                }
            }
        }
    }
}
