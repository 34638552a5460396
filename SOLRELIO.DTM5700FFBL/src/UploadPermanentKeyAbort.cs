/*
 * Handles Next on the page shown when a permanent license upload is aborted. It reads the
 * controller object "DeviceMode", which UploadGetFlow sets to Service when the block was in auto.
 * If the value is Service, the page swaps its labels and returns the transducer block to auto
 * through ChangeBlockModeStatus, then queues MethodCompletePage or NotAbleToSetAUTO. Any other
 * value queues MethodCompletePage directly.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadPermanentKeyAbort : MethodPage
    {
        /// <summary>
        /// This logger is kept so it can be handed to ChangeBlockModeStatus.
        /// </summary>
        private ILogger _Logger = null;
        public UploadPermanentKeyAbort(ILogger logger)
        : base(logger)
        {
            _Logger = logger;
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
                return;
            object deviceModeObj = Controller.GetObject("DeviceMode");
            // With no stored mode, the method returns without calling callback, so the wizard
            // stays on this page.
            if (deviceModeObj == null)
                return;
            int DeviceModeVal;
            // If parsing fails, DeviceModeVal is 0 and is compared as such.
            int.TryParse(deviceModeObj.ToString(), out DeviceModeVal);
            if (DeviceModeVal ==(int)DeviceMode.Service)
            {

                // The labels are swapped before the asynchronous mode change, so the in-service
                // message is shown while it runs.
                HideOrShowControl("PermanentLicensePageAborted", false);
                HideOrShowControl("UploadLicence_device_inServiceMode", true);
                ChangeBlockModeStatus blockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                if (blockModeStatus != null)
                {
                    blockModeStatus.ChangeToAutoServiceMode((bool resultCallback) =>
                    {
                        if (Controller == null || Wizard == null)
                            return;
                        // Either result ends the method: failure is reported on its own page
                        // instead of completing.
                        if (resultCallback == false)
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                            Wizard.AddMethodPage("NotAbleToSetAUTO");
                            callback();
                        }
                        else
                        {
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback();
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                    EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                }
            }
            else
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
            }
        }
        /// <summary>
        /// Sets the visibility of the named control only when it exists and is a StaticTextBlock;
        /// anything else is ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            SOLRELIO.UI.IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock widgetIcon = control as StaticTextBlock;
                if (widgetIcon != null)
                {
                    widgetIcon.Visible = status;
                }
            }
        }
    }
}
