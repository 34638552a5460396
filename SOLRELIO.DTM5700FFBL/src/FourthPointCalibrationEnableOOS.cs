/*
 * Puts the measurement transducer block Out of Service before a fourth-point calibration. OnNext
 * leaves only Cancel offered and asks ChangeBlockModeStatus for OOS. On success it registers the
 * ReturnToAutoMode abort method and continues to SetFlowZeroPage. On failure it continues to
 * NotAbleToSetOOSPage.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class FourthPointCalibrationEnableOOS : MethodPage
    {
        /// <summary>
        /// Passed to ChangeBlockModeStatus, which takes the logger separately from the base class.
        /// </summary>
        ILogger _Logger;
        public FourthPointCalibrationEnableOOS(ILogger logger)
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

            // Only Cancel is offered until the mode change reports back.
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
                        _Log.Error("FourthPointCalibrationFlow :: OnNext :  Failed to write Measurement TB target value");
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();
                    }
                    else
                    {
                        // Registered only after OOS is confirmed, so an abort from the next pages
                        // is tied to a block that was actually taken out of Auto.
                        Wizard.AddAbortMethod("ReturnToAutoMode", true);
                        Wizard.AddMethodPage("SetFlowZeroPage");
                        callback.Invoke();
                    }

                },
                DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(),
                DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());

            }
        }
    }
}
