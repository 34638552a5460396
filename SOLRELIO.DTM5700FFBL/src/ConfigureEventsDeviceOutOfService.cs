/*
 * Takes the device transducer block out of service when the user presses Next.
 * ChangeBlockModeStatus writes the out-of-service mode, using the device target and actual
 * parameter names. On failure the wizard queues the not-able-to-set page. On success it registers
 * the return-to-auto page as the abort method and then queues the enhanced event selection page.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
    public class ConfigureEventsDeviceOutOfService: MethodPage
    {
        private int deviceValue;
        private ILogger _Logger;
        public ConfigureEventsDeviceOutOfService(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Wizard))
            {
                _Log.Error("ConfigureEventsDeviceOutOfService::Controller or Wizard is null", LogType.FileOnly | LogType.Application);
                return;
            }
            // The button is disabled while the mode change is in progress, so Next cannot be
            // pressed again before the result arrives.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
            {
                changeBlockModeStatus.ChangeToOOSMode(resultCallback =>
                {
                    if (resultCallback == false)
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly | LogType.Application);
                        Wizard.AddMethodPage("NotAbleToSetOOS");
                        callback.Invoke();
                        return;
                    }
                    // The return-to-auto page is registered for abort only after the
                    // out-of-service write has succeeded.
                    Wizard.AddAbortMethod("ConfigureEventsReturnToAutoModePage", true);
                    Wizard.AddMethodPage("ConfigureEventsSelectEhancedEventToConfigurePage");
                    callback.Invoke();
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                
            }
               
        }
    }
}
