/*
 * Puts the block into OOS mode before the real-time clock settings are edited, then continues to
 * the time zone page. On success it registers the return-to-Auto page as the abort method, so
 * cancelling later still restores the mode. If the change fails, the method goes to the
 * not-able-to-set-OOS page instead.
 */
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealTimeClockConfigurenableOOS method page
    /// </summary>
    public class RealTimeClockConfigurenableOOS : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeClockConfigurenableOOS(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Overrides default onNext operation.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                return;
            }
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
            ChangeBlockModeStatus chngeModeStatus = new ChangeBlockModeStatus(Controller, _Log);

            // ChangeBlockModeStatus receives the enum description strings of the TB target and
            // actual parameters. Its callback's bool selects the next page.
            chngeModeStatus.ChangeToOOSMode((resultCallback) =>
               {
                   if (Controller == null || Wizard == null) { return; }
                   if (resultCallback == false)
                   {
                       _Log.Error("RealTimeClockConfifureAPMEnableOOS :: OnNext :  Failed to write APM TB target value", Util.LogType.Application);
                       // The failure path queues only the OOS failure notice. No abort method is
                       // registered, since the mode was not changed.
                       Wizard.AddMethodPage(NavigationPage.NotAbleToSetOOSPage);
                       callback();
                   }
                   else
                   {
                       /// Even if user cancels at written & Actual param flow should return to Auto mode.
                       Wizard.AddAbortMethod(NavigationPage.RealTimeCancelReturnToAutoMode, true);
                       Wizard.AddMethodPage(NavigationPage.TimeZonePage);
                       callback();
                   }
               }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                  Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
        }
    }
}
