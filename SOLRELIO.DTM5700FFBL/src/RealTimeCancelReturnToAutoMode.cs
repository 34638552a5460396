/*
 * Restores Auto mode when the real-time clock method is cancelled after the block was put in OOS.
 * The OOS page registers it as the abort method. On entry it calls
 * ChangeBlockModeStatus.ChangeToAutoServiceMode with the TB target and actual parameter
 * descriptions, then reports the outcome by toggling three static text labels. Next and Cancel are
 * locked while the change runs, and all action buttons end up disabled whichever way it goes, so
 * the page ends the method with a notice.
 */
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealTimeCancelReturnToAutoMode method page
    /// </summary>
    public class RealTimeCancelReturnToAutoMode : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeCancelReturnToAutoMode(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Overrides default enter operation
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            { return; }
            // Both buttons are locked before the asynchronous mode change starts, so the user
            // cannot advance or cancel again while it is in flight.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.NextDisabled);
            Wizard.SetActionButtonState(UI.MethodPageButtonState.CancelDisabled);
            ChangeBlockModeStatus chngeModeStatus = new ChangeBlockModeStatus(Controller, _Log);

            chngeModeStatus.ChangeToAutoServiceMode((resultCallback) =>
               {
                   if (Controller == null || Wizard == null)
                   {
                       return;
                   }
                   // False means the mode change failed: the 'NotAbleToSetAuto' label replaces the
                   // progress label. On success the 'CancelPage' label is shown instead.
                   if (resultCallback == false)
                   {
                       _Log.Error("APMReturnToAutoMode :: Enter : Failed to write APM TB target value", Util.LogType.Application);
                       HideOrShowControl("Returntoautomode", false);
                       HideOrShowControl("NotAbleToSetAuto", true);
                       HideOrShowControl("CancelPage", false);
                       Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);
                   }
                   else
                   {
                       HideOrShowControl("Returntoautomode", false);
                       HideOrShowControl("NotAbleToSetAuto", false);
                       HideOrShowControl("CancelPage", true);
                       Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);
                   }
               }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                  Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
        }

        /// <summary>
        /// Helper function used to show or hide the Method pages.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Only StaticTextBlock controls are toggled; a name with no control, or a control of
            // another type, is silently skipped.
            SOLRELIO.UI.IControl label = Controller.GetControl(name);
            if (label != null)
            {
                Controls.StaticTextBlock static_TextBlock = label as Controls.StaticTextBlock;
                if (static_TextBlock != null)
                {
                    static_TextBlock.Visible = status;
                }
            }
        }
    }
}
