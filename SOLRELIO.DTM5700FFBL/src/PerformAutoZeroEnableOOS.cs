/*
 * On Next, asks for the Measurement transducer block to be switched to Out of Service, passing
 * target and actual mode parameter names taken from enum descriptions. If the change fails, the
 * wizard goes to NotAbleToSetOOSPage. If it succeeds, the page registers ReturnToAutoMode as an
 * abort method and continues to zero time entry.
 */
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.UI;


namespace SOLRELIO.DTM5700FFBL
{
    public class PerformAutoZeroEnableOOS : MethodPage
    {
        #region "constructor"
        /// <summary>
        /// Kept alongside the base logger so the same instance can be handed to
        /// ChangeBlockModeStatus.
        /// </summary>
        private ILogger _Logger = null;

        public PerformAutoZeroEnableOOS(ILogger logger)
            : base(logger)
        #endregion
        {
            this._Logger = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;
            // Cancel is the only action while the mode change runs.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            ChangeBlockModeStatus changeToOSS = new ChangeBlockModeStatus(Controller, this._Logger);
            if (changeToOSS != null)
            {
                changeToOSS.ChangeToOOSMode(new ChangeBlockModeStatus.ResultCallback(delegate(bool resultCallback)
                {
                    if ((Controller == null || Wizard == null))
                        return;

                    // Whichever way the result goes, a page is queued before the wizard callback
                    // is invoked.
                    if (resultCallback == false)
                    {
                        _Log.Error("PerformAutoZeroEnableOOS :: OnNext :  Failed to write Measurement TB target value", LogType.Application);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();
                        return;
                    }
                    else
                    {
                        // Because the block has now been taken out of Auto, an abort from this
                        // point runs ReturnToAutoMode; StartZeroCalibration may later replace it.
                        Wizard.AddAbortMethod("ReturnToAutoMode", true);
                        Wizard.AddMethodPage("EnterZeroTimePage");
                        callback.Invoke();
                    }
                }), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                    EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
            }
        }
    }
}
