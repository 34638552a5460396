/*
 * Handles Next on the enable-side page, which mirrors the disable-side handling. It reads the
 * shared "DeviceMode" object that CMEnableOption.OnNext stores on Controller. If that value parses
 * to DeviceMode.Service, it hides the enabled-status label, shows the auto-mode label, drops the
 * "CMReturnToAutoModePage" abort entry and calls ChangeBlockModeStatus.ChangeToAutoServiceMode
 * with the device TB target and actual parameter names. The reported bool then queues
 * NotAbleToSetAUTO or MethodCompletePage, and the navigation callback follows. Other parsed modes
 * complete the method directly.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    internal class CMEnabledReturnToAutoEnabled : MethodPage
    {

        /// <summary>
        /// Handed to ChangeBlockModeStatus; the page's own error lines use the inherited _Log.
        /// </summary>
        ILogger _Logger;

        public CMEnabledReturnToAutoEnabled(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Action method when the Next button is clicked.
        /// </summary>
        /// <param name="callback">Callback after the navigation has set.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // A null Controller, Device or Wizard ends the call without invoking callback.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("CMEnabledReturnToAutoEnabled:OnNext: Controller Not Found, Controller is null", LogType.FileOnly);
                return;
            }
            object? deviceMode = Controller.GetObject("DeviceMode");
            if (deviceMode == null)
            {
                return;
            }
            // Compared via its string form, e.g. a stored (int)DeviceMode.Service round-trips
            // through ToString and TryParse. An unparseable value leaves the wizard without a
            // queued page or callback.
            bool isConverted = int.TryParse(deviceMode.ToString(), out int intDeviceMode);
            if (isConverted)
            {
                if (intDeviceMode == (int)DeviceMode.Service)
                {
                    // Label swap happens before the asynchronous call, so the auto-mode label is
                    // visible while the change is pending.
                    HideOrShowControl("cm_EnabledStatus_method", false);
                    HideOrShowControl("cm_Enable_AutoModelabel_method", true);
                    // Removes the abort entry that CMToEnableDeviceOutOfService registers after
                    // its successful mode change.
                    Wizard.RemoveAbortMethod("CMReturnToAutoModePage");

                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                    {
                        // Both result branches queue a page and then invoke callback. A Controller
                        // or Wizard that went null before the result arrives stops the flow with
                        // no callback.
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
        /// Only a StaticTextBlock found under the given name has Visible set; anything else is
        /// ignored. This relies on the caller's Controller null check.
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
