/*
 * On Next, sets the action button to Next and asks ChangeBlockModeStatus to put the device
 * transducer block out of service. It uses the descriptions of that block's target and actual mode
 * parameters. If the mode change fails, it logs and queues NotAbleToSetOOSPage. If it succeeds, it
 * registers the ReturnDTBToAutoMode abort method and queues TrimmAEntryPage. Either way it then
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
    /// Interaction logic for TrimmAEnableOOS.xaml
    /// </summary>
    /// 
    public class TrimmAEnableOOS : MethodPage
    {
        /// <summary>
        /// Kept so ChangeBlockModeStatus gets the same logger the base class receives.
        /// </summary>
        ILogger _Logger;
        public TrimmAEnableOOS(ILogger logger)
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
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ChangeBlockModeStatus changeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeStatus != null)
            {
                // Passes the device transducer block parameters, where the calibration pages pass
                // the measurement block ones.
                changeStatus.ChangeToOOSMode(delegate(bool resultCallback)
                {

                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (resultCallback == false)
                    {
                        _Log.Error("ReturnDTBToAutoMode :: OnNext :  Failed to write Measurement TB target value", LogType.FileOnly);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();

                    }
                    else
                    {
                        // Set4mAOutput later swaps this abort method for AbortTrimmAOutput once
                        // its 4 mA write succeeds.
                        Wizard.AddAbortMethod("ReturnDTBToAutoMode", true);

                        Wizard.AddMethodPage("TrimmAEntryPage");
                        callback.Invoke();

                    }


                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                    EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());

                    
            }
        }
    }
}
