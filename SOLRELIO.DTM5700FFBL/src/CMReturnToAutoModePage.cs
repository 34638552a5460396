/*
 * Runs on page entry rather than on Next. If the shared "DeviceMode" object parses to
 * DeviceMode.Service, it sets the action button to Cancel and calls
 * ChangeBlockModeStatus.ChangeToAutoServiceMode with the device TB target and actual parameter
 * names. When the result arrives, it shows either the failure label or "MethodCancelled" on this
 * same page and switches the button to Finish. Any other parsed mode queues MethodCancelledPage
 * and offers Finish immediately. "CMReturnToAutoModePage" is also the name other pages add and
 * remove as an abort method.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    public class CMReturnToAutoModePage : MethodPage
    {
        ILogger _Logger;
        public CMReturnToAutoModePage(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Invoked when a Method Wizard Page is entered or refreshed.
        /// </summary>
        public override void Enter()
        {
            // Returning here leaves the button state and labels untouched.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("CMReturnToAutoModePage::OnNext: Controller is Null.", LogType.FileOnly);
                return;
            }
            object? deviceMode = Controller.GetObject("DeviceMode");
            if (deviceMode == null)
            {
                return;
            }

            // String round-trip of the stored value; if it does not parse, no button state is set
            // and no page is queued.
            bool isConverted = int.TryParse(deviceMode.ToString(), out int intDeviceMode);
            if (isConverted)
            {
                if (intDeviceMode == (int)DeviceMode.Service)
                {
                    // Cancel stays the button state for as long as the asynchronous change is
                    // pending; Finish is set only in the result delegate.
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

                    ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockModeStatus != null)
                    {
                        changeBlockModeStatus.ChangeToAutoServiceMode(delegate (bool resultCallback)
                        {
                            // If either went null before the result arrived, the labels keep their
                            // current visibility and the button stays at Cancel.
                            if (Controller == null || Wizard == null)
                                return;
                            if (!resultCallback)
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);
                                // Failure: the in-progress and cancelled labels are hidden so that
                                // only the failure label is visible.
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", false);
                                HideOrShowControl("DeviceTB_blk_not_Auto_label_failed", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                            }
                            else
                            {
                                // Success: the failure label is hidden as well, so only
                                // "MethodCancelled" remains visible.
                                HideOrShowControl("DeviceTB_blk_not_Auto_label_failed", false);
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                            }
                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    }
                }
                else
                {
                    // Outside Service mode no mode change is attempted; the cancelled page is
                    // queued and Finish offered.
                    Wizard.AddMethodPage("MethodCancelledPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
            }
        }
        /// <summary>
        /// Toggles Visible on a StaticTextBlock with the given name; other control types and
        /// unknown names are ignored.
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
