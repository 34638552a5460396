/*
 * Handles Next on a page that reads the shared "DeviceMode" object from Controller. When that
 * value parses to DeviceMode.Service, it swaps two status labels and calls
 * ChangeBlockModeStatus.ChangeToAutoServiceMode with the device TB target and actual parameter
 * names. The bool result then queues NotAbleToSetAUTO or MethodCompletePage before the navigation
 * callback is invoked. Any other parsed mode queues MethodCompletePage at once. "DeviceMode" is
 * written by CMDisableOption.OnNext.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    internal class CMDisabledReturnToAutoEnabled : MethodPage
    {

        /// <summary>
        /// Logger passed on to ChangeBlockModeStatus; this page's own error entries go through the
        /// inherited _Log.
        /// </summary>
        ILogger _Logger;

        public CMDisabledReturnToAutoEnabled(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Action method when the Next button is clicked.
        /// </summary>
        /// <param name="callback">Callback after the navigation has set.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // On any null here the method returns without invoking callback, so no next page is
            // queued.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("CMDisabledReturnToAutoEnabled:OnNext: Controller is null", LogType.FileOnly);
                return;
            }

            object? deviceMode = Controller.GetObject("DeviceMode");
            if (deviceMode == null)
            {
                return;
            }
            // The stored object is compared through its string form, so a boxed
            // (int)DeviceMode.Service prints and parses back to the same number. A value that does
            // not parse ends the method with no page queued and no callback.
            bool isConverted = int.TryParse(deviceMode.ToString(), out int intDeviceMode);
            if (isConverted)
            {
                if (intDeviceMode == (int)DeviceMode.Service)
                {
                    // Hides the disabled-status label and shows the auto-mode label while the
                    // asynchronous change runs.
                    HideOrShowControl("cm_DisabledStatus_method", false);
                    HideOrShowControl("cm_Diable_AutoModelabel_method", true);
                    // Undoes the AddAbortMethod registration that CMToDisableDeviceOutOfService
                    // makes once its mode change has succeeded.
                    Wizard.RemoveAbortMethod("CMReturnToAutoModePage");

                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                    {
                        // The result arrives later in this delegate, and callback is invoked only
                        // from inside it, after a page is queued. If Controller or Wizard has
                        // become null by then, nothing is queued and callback is not invoked.
                        changeBlockModeStatus.ChangeToAutoServiceMode(delegate (bool resultCallback)
                        {
                            if (Controller == null || Wizard == null)
                                return;
                            if (!resultCallback)
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                Wizard.AddMethodPage("NotAbleToSetAUTO");
                                callback.Invoke();
                            }
                            else
                            {
                                Wizard.AddMethodPage("MethodCompletePage");
                                callback.Invoke();
                            }
                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    }
                }
                else
                {
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// Sets Visible only when the named control exists and is a StaticTextBlock; a missing name
        /// or any other control type is skipped. Controller is used unchecked, so callers must have
        /// null-checked it already.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl? hideControl = Controller.GetControl(name);
            if (hideControl != null)
            {
                StaticTextBlock? widget = hideControl as StaticTextBlock;
                if (widget != null)
                {
                    widget.Visible = status;
                }
            }
        }
    }

}
