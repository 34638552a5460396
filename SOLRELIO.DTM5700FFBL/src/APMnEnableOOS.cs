/*
 * Puts the APM transducer block out of service when the user presses Next, before the application
 * can be changed. On success it registers APMFeatureEDReturnToAutoMode, the page that returns the
 * block to auto, as the abort method and queues the application selection page. On failure it
 * queues NotAbleToSetOOS.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    //Name- APM-OOS
    /*
     EDD Methods addressed in this class are:
    APM-OOS
    Abort EDD Return to Auto Mode
     */

    public class APMnEnableOOS : MethodPage
    {
        /// <summary>
        /// Kept separately for ChangeBlockModeStatus; errors inside the callback are still written
        /// through the base class _Log.
        /// </summary>
        private ILogger _Logger;

        public APMnEnableOOS(ILogger logger)
            : base(logger)
        {
            this._Logger = logger;
        }

        public override void OnNext(UI.LoadNextCallback callback)
        {

            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ChangeBlockModeStatus stepOne = new ChangeBlockModeStatus(Controller, _Logger);
            if (stepOne != null)
            {
                stepOne.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                    {
                        _Log.Error("APMnEnableOOS :: OnNext :  Device or Wizard is returning Null.", LogType.ExceptionLog);
                        return;
                    }
                    if (!resultCallback)
                    {
                        _Log.Error("APMnEnableOOS :: OnNext :  Failed to write APM TB target value", LogType.ExceptionLog);
                        Wizard.AddMethodPage("NotAbleToSetOOS");
                        callback();
                        return;
                    }
                    // The abort method is registered only after the block is confirmed out of
                    // service, so auto mode is restored on abort only when it was actually left.
                    Wizard.AddAbortMethod("APMFeatureEDReturnToAutoMode", true);
                    Wizard.AddMethodPage("APM_SelectAppOptionPage");
                    callback();
                }, SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }

        }

    }
}
