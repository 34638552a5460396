/*
 * Switches the block to out-of-service mode before temperature calibration continues. OnNext
 * disables the buttons and asks ChangeBlockModeStatus to change mode using the target and actual
 * parameter names taken from the enum descriptions. If that fails it queues NotAbleToSetOOSPage.
 * If it succeeds it registers the ReturnToAutoMode abort method and queues TemperatureOffsetPage,
 * then invokes the callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Page entered from TemperatureCalibrationFlow when the IsMeasurementTBAUTO feature is
    /// enabled.
    /// </summary>
    public class TemperatureCalibrationEnableOOS : MethodPage
    {
        /// <summary>
        /// Logger handed to ChangeBlockModeStatus. Error logging in the callback uses the base
        /// _Log.
        /// </summary>
        private ILogger _Logger = null;

        public TemperatureCalibrationEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        #region Overrides

        /// <summary>
        /// Returns without callback when Controller or Device is null, so the wizard does not
        /// advance.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Buttons stay Disabled until the mode change reports back and the next page is
            // queued.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ChangeBlockModeStatus changeOOSStatus = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeOOSStatus != null)
            {
                // if the change OOS fails then show NotAbleToSetOOSPage
                changeOOSStatus.ChangeToOOSMode((resultCallback) =>
                {
                    // False from ChangeToOOSMode means the mode change failed, and the abort
                    // method is not registered.
                    if (!resultCallback)
                    {
                        _Log.Error("TemperatureCalibration :: OnNext :  Failed to write Measurement TB target value");
                        Wizard.AddMethodPage(TemperatureCalibrationPageName.NotAbleToSetOOSPage.ToString());
                        callback();
                        return;
                    }

                    //Even through the change of mode is a method, it has to go back to the mode that is was before fro consistency sake
                    Wizard.AddAbortMethod("ReturnToAutoMode", true);
                    // The abort method is added before the page, so an abort from any later page
                    // can run ReturnToAutoMode.
                    Wizard.AddMethodPage(TemperatureCalibrationPageName.TemperatureOffsetPage.ToString());
                    callback();
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
            }
        }
        #endregion
    }
}
