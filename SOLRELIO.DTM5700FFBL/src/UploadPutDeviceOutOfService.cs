/*
 * On Next, disables the action buttons and the Back button, then switches the transducer block out
 * of service through ChangeBlockModeStatus. On success it registers
 * UploadAbortReturnToAutoModePage as the abort method and queues UploadSelectLicencePage. On
 * failure it queues NotAbleToSetOOS.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadPutDeviceOutOfService : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// This logger is kept so it can be handed to ChangeBlockModeStatus.
        /// </summary>
        private ILogger _Logger = null;
        public UploadPutDeviceOutOfService(ILogger logger)
        : base(logger)
        {
            _Logger = logger;
        }
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;
            
            // The two calls disable the action buttons and then the Back button while the mode
            // change runs.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.SetActionButtonState(MethodPageButtonState.BackDisabled);
                
            ChangeBlockModeStatus blockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (blockModeStatus != null)
            {
                blockModeStatus.ChangeToOOSMode((bool resultCallback) =>
                {
                    if (!resultCallback)
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                        Wizard.AddMethodPage("NotAbleToSetOOS");
                        callback();
                    }
                    else
                    {
                        // The abort method is registered only after the block is out of service,
                        // so an abort before this point has no mode to restore.
                        Wizard.AddAbortMethod("UploadAbortReturnToAutoModePage", true);
                        Wizard.AddMethodPage("UploadSelectLicencePage");
                        callback();
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
        }
    }
}
