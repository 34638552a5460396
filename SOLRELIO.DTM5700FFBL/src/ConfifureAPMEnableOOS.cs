/*
 * On Next, calls ChangeBlockModeStatus.ChangeToOOSMode with the APM TB target and actual parameter
 * names. On failure it queues NotAbleToSetOOSPage. On success it registers "APMReturnToAutoMode"
 * as an abort method and queues DateTimeSettingPage. The navigation callback is invoked in both
 * cases.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class ConfifureAPMEnableOOS : MethodPage
    {
        public ConfifureAPMEnableOOS(ILogger logger) : base(logger)
        {
            // Stores the logger in the inherited _Log, which both the error entry and
            // ChangeBlockModeStatus use.
            _Log = logger;
        }
        /// <summary>
        /// Action method when the Next button is clicked.
        /// </summary>
        /// <param name="callback">Callback after the navigation has set.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Returns silently, without logging or invoking callback.
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            if(changeBlockModeStatus != null)
            {
                changeBlockModeStatus.ChangeToOOSMode(delegate (bool resultCallback)
                {
                    if (!resultCallback)
                    {
                        _Log.Error("ConfifureAPMEnableOOS :: OnNext :  Failed to write APM TB target value", LogType.FileOnly);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();
                        return;
                    }
                    // Registered only after a successful mode change, and before
                    // DateTimeSettingPage is queued.
                    Wizard.AddAbortMethod("APMReturnToAutoMode", true);
                    Wizard.AddMethodPage("DateTimeSettingPage");
                    callback.Invoke();
                },SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(),SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }
        }
    }
}
