/*
 * Takes the measurement block out of service before the first calibration point, driving
 * ChangeBlockModeStatus with the MeasurementTB target and actual parameter names. A failure logs
 * the error and queues the page reporting that out-of-service could not be set. Success registers
 * "ReturnToAutoMode" as the abort method and queues the page where the user sets flow to zero.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Device;
namespace SOLRELIO.DTM5700FFBL
{
    public class FirstPointCalibrationEnableOOS : MethodPage
    {
        /// <summary>
        /// Kept so it can be handed to ChangeBlockModeStatus; the page's own messages go through
        /// the base class's _Log.
        /// </summary>
        private ILogger _Logger;

        public FirstPointCalibrationEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // Both controller and device must exist before the mode change; otherwise the page
            // does nothing and the wizard is not advanced.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Only Cancel is available while the asynchronous mode change is pending.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockMode != null)
            {
                changeBlockMode.ChangeToOOSMode((resultCallback) =>
                                                                            {
                                                                                if (Controller == null || Wizard == null)
                                                                                {
                                                                                    return;
                                                                                }
                                                                                // The result is only ever true or false, and the
                                                                                // page is chosen from it; the null check above drops
                                                                                // the result if the page was closed meanwhile.
                                                                                if (resultCallback == false)
                                                                                {
                                                                                    _Log.Error("FirstPointCalibrationEnableOOS :: OnNext :  Failed to write Measurement TB target value", LogType.Application);
                                                                                    Wizard.AddMethodPage("NotAbleToSetOOSPage");
                                                                                    callback();
                                                                                    return;
                                                                                }
                                                                                else
                                                                                {
                                                                                    // The return step is attached to the abort only
                                                                                    // after the block has actually left its mode, so an
                                                                                    // abort before this point runs no mode change.
                                                                                    Wizard.AddAbortMethod("ReturnToAutoMode", true);
                                                                                    Wizard.AddMethodPage("SetFlowZeroPage");
                                                                                    callback();
                                                                                    return;
                                                                                }
                                                                            }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
            }
        }
    }
}
