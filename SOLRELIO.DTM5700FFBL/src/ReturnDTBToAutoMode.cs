/*
 * Tries to return the transducer block to auto after an abort and shows the result on screen.
 * Enter sets the shared "ProcessAbort" object, locks the navigation buttons and calls
 * ChangeBlockModeStatus.ChangeToAutoServiceMode. The callback then shows one of three text
 * controls. On failure it shows the not-able-to-set-auto text and enables Next. On success it
 * shows the cancel text and hides Next.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class ReturnDTBToAutoMode : MethodPage
    {
        #region constants
        /// <summary>
        /// Passed to the ChangeBlockModeStatus helper made in Enter.
        /// </summary>
        private ILogger _Logger;
        #endregion

        /// <summary>
        /// Initializes a new instance of the ReturnDTBToAutoMode class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>       
        public ReturnDTBToAutoMode(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        #region Public Method(s)

        /// <summary>
        /// This method is overridded method of method page and it is called when the page is entered.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }
            // ChannelBFaultPage.Enter checks for this object and skips its value and layout
            // updates while it exists.
            Controller.SetObject("ProcessAbort", 1);
            // Both calls lock navigation, so the user can't move on or cancel while the mode
            // change is pending.
            Wizard.SetActionButtonState(MethodPageButtonState.BlockNextAndHidePrevious);
            Wizard.SetActionButtonState(MethodPageButtonState.BlockCancel);
            var blocksetValResult = new ChangeBlockModeStatus(Controller, _Logger);
            if (blocksetValResult != null)
            {
                blocksetValResult.ChangeToAutoServiceMode(
                   delegate(bool resultCallback)
                   {
                       if (Controller == null || Wizard == null)
                       {
                           return;
                       }
                       // On failure the not-able-to-set-auto text is shown and Next is enabled, so
                       // the user can go on.
                       if (resultCallback == false)
                       {
                           _Log.Error("ReturnDTBToAutoMode :: Enter : Failed to write Device TB target value");
                           HideOrShowControl("Returntoautomode", false);
                           HideOrShowControl("NotAbleToSetAuto", true);
                           HideOrShowControl("CancelPage", false);
                           Wizard.SetActionButtonState(MethodPageButtonState.BlockPreviousAndEnableNext);
                       }
                       else
                       {
                           // On success the cancel text is shown, and Next is hidden while
                           // Previous stays disabled.
                           HideOrShowControl("Returntoautomode", false);
                           HideOrShowControl("NotAbleToSetAuto", false);
                           HideOrShowControl("CancelPage", true);
                           Wizard.SetActionButtonState(MethodPageButtonState.HideNextAndNotEnablePrevious);
                       }

                   }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
            else
            {
                // Shows the same result as a successful mode change.
                HideOrShowControl("Returntoautomode", false);
                HideOrShowControl("NotAbleToSetAuto", false);
                HideOrShowControl("CancelPage", true);
                Wizard.SetActionButtonState(MethodPageButtonState.HideNextAndNotEnablePrevious);
            }
        }

        #endregion

        #region private method(s)

        /// <summary>
        ///  Show or hide the control 
        /// </summary>
        /// <param name="name">control name</param>
        /// <param name="status">control status</param>
        private void HideOrShowControl(string name, bool status)
        {
            IControl controlObj = Controller.GetControl(name);
            if (controlObj != null)
            {
                // Only StaticTextBlock controls are changed. A control of any other type, or a
                // name that isn't found, is ignored.
                StaticTextBlock control = controlObj as StaticTextBlock;
                if (control != null)
                {
                    control.Visible = status;
                }
            }
        }
        #endregion
    }
}
