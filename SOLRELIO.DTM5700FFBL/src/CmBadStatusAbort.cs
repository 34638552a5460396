/*
 * Handles Next on the page shown after a failed write. When the shared "DeviceMode" object parses
 * to DeviceMode.Service, it replaces the abort message with an auto-mode label and calls
 * ChangeBlockModeStatus.ChangeToAutoServiceMode with the device TB target and actual parameter
 * names. The bool result queues NotAbleToSetAUTO or MethodCompletePage before the navigation
 * callback. Any other parsed mode queues MethodCancelledPage. Unlike the return-to-auto pages, it
 * does not check Controller.Device and leaves the abort method list as it is.
 */
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    internal class CMBadStatusAbort : MethodPage
    {

        /// <summary>
        /// Passed to ChangeBlockModeStatus; local error lines use the inherited _Log.
        /// </summary>
        ILogger _Logger;

        public CMBadStatusAbort(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Action method when the Next button is clicked.
        /// </summary>
        /// <param name="callback">Callback after the navigation has set.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Null Controller or Wizard returns without invoking callback.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("CMBadStatusAbort:OnNext: Controller is null", LogType.FileOnly);
                return;
            }
            object? deviceMode = Controller.GetObject("DeviceMode");
            if (deviceMode == null)
            {
                return;
            }
            // Same string-form comparison as the other pages; a value that does not parse ends
            // OnNext with no page queued.
            bool isConverted = int.TryParse(deviceMode.ToString(), out int intDeviceMode);
            if (isConverted)
            {
                if (intDeviceMode == (int)DeviceMode.Service)
                {
                    // Hides the abort message and shows the auto-mode label before the
                    // asynchronous call starts.
                    HideOrShowControl("BadStatusAbortMessage", false);
                    HideOrShowControl("CM_AutoModelabel_BadStatusAbort_method", true);
                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                    {
                        // Callback is invoked only from this delegate, once a result page is
                        // queued, and not at all if Controller or Wizard became null meanwhile.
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
                    // Not in Service mode: no mode change is attempted and the method is marked
                    // cancelled rather than complete.
                    Wizard.AddMethodPage("MethodCancelledPage");
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// Sets Visible only on a StaticTextBlock found under the given name; relies on Controller
        /// being checked by OnNext.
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
