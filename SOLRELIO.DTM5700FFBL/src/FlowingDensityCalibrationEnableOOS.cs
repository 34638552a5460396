/*
 * Puts the measurement transducer block Out of Service before a flowing-density calibration.
 * OnNext leaves only Cancel offered and asks ChangeBlockModeStatus for OOS. On success it
 * registers the ReturnToAutoMode abort method and continues to VerifyFlowZeroPage. On failure it
 * continues to NotAbleToSetOOSPage.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class FlowingDensityCalibrationEnableOOS : MethodPage
    {
        /// <summary>
        /// Passed to ChangeBlockModeStatus, which takes the logger separately from the base class.
        /// </summary>
        ILogger _Logger;
        public FlowingDensityCalibrationEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            Wizard.SetActionButtonState(UI.MethodPageButtonState.Cancel);

            ChangeBlockModeStatus ChngMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (ChngMode != null)
            {
                ChngMode.ChangeToOOSMode(resultCallback =>
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (!resultCallback)
                    {
                        _Log.Error("FlowingDensityCalibrationEnableOOS :: OnNext :  Failed to write Measurement TB target value");
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();
                    }
                    else
                    {
                        // Registered only once OOS is confirmed; the status page removes it again
                        // before it changes the mode itself.
                        Wizard.AddAbortMethod("ReturnToAutoMode", true);
                        Wizard.AddMethodPage("VerifyFlowZeroPage");
                        callback.Invoke();
                    }

                },
                DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());

            }
        }
    }
}
