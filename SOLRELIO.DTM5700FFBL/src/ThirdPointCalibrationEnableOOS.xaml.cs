/*
 * On Next, offers only Cancel and asks ChangeBlockModeStatus to put the measurement transducer
 * block out of service. It passes the descriptions of the block's target and actual mode
 * parameters. If the mode change fails, it logs and queues NotAbleToSetOOSPage. If it succeeds, it
 * registers the ReturnToAutoMode abort method and queues SetFlowZeroPage. Either way it then
 * invokes the wizard callback.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for ThirdPointCalibrationEnableOOS.xaml
    /// </summary>
    /// 
    public class ThirdPointCalibrationEnableOOS : MethodPage
    {
        /// <summary>
        /// Kept so ChangeBlockModeStatus gets the same logger the base class receives.
        /// </summary>
        ILogger _Logger;
        public ThirdPointCalibrationEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }


        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {


            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ChangeBlockModeStatus changeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeStatus != null)
            {
                changeStatus.ChangeToOOSMode(delegate(bool resultCallback)
                {

                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }

                    if (resultCallback == false)
                    {
                        _Log.Error("ThirdPointCalibrationEnableOOS :: OnNext :  Failed to write Measurement TB target value", LogType.FileOnly);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();

                    }
                    else
                    {
                        // Registered only after the mode change succeeds.
                        // ThirdPointCalibrationStatus removes it again once it sets the final mode
                        // itself.
                        Wizard.AddAbortMethod("ReturnToAutoMode", true);

                        Wizard.AddMethodPage("SetFlowZeroPage");
                        callback.Invoke();

                    }

                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                   EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
            }
        }
    }
}
