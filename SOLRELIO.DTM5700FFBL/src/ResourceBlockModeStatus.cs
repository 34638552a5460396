/*
 * Wizard page that toggles the Resource block between Auto and Out of Service. Enter uses the
 * device's feature flags to show the warning for the switch that Next will make. OnNext hides the
 * warnings, shows the progress label, stores the wizard callback and starts the matching mode
 * change. Both change paths follow the same pattern. On failure they route to a not-able page. On
 * success they set a completion message, read flow rate, density and unit parameters at low
 * priority, and go to MethodCompletePage once that read answers. _CallBack and _TextControl are
 * set in OnNext and used by the asynchronous callbacks.
 */
using System;
using System.Text;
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
    public class ResourceBlockModeStatus : MethodPage
    {
        # region "private Declarations"
        private bool _IsMethodCanceled = false;
        private string _TagValue = string.Empty;
        /// <summary>
        /// Progress label captured in OnNext; the change callbacks write their completion message
        /// into it.
        /// </summary>
        private StaticTextBlock _TextControl = null;
        /// <summary>
        /// Wizard callback saved by OnNext so the parameterless helper methods can advance the
        /// wizard when their asynchronous results arrive.
        /// </summary>
        private LoadNextCallback _CallBack = null;
        private Int32 count  = 0;
        #endregion

        #region "constructor"
        public ResourceBlockModeStatus(ILogger logger)
            : base(logger)
        {
        #endregion
        }

        public override void Enter()
        {
            if (Controller == null || Controller.Device == null)
                return;
            IDeviceBase device = Controller.Device;
            // In Auto the OOS warning is shown, since Next will take the block out of service. In
            // OOS the AUTO warning is shown. If neither feature is set, both warnings stay
            // visible. The progress label is hidden in every case.
            if (device.IsFeatureEnabled("IsResourceBlockAUTO") == true)
            {
                HideOrShowCOntrol("AUTOWarningMessage", false);
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else if (device.IsFeatureEnabled("IsResourceBlockOOS") == true)
            {
                HideOrShowCOntrol("OOSWarningMessage", false);
                HideOrShowCOntrol("AUTOWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else
            {
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("AUTOWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Only StaticTextBlock controls are toggled; a missing control or a control of another
        /// type is ignored.
        /// </summary>
        private void HideOrShowCOntrol(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock text = control as StaticTextBlock;
                if (text != null)
                {
                    text.Visible = status;
                }
            }
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            _CallBack = callback;
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            // Without this label the page offers Finish and stops, so no mode change is attempted.
            _TextControl = Controller.GetControl("OOSModeControl") as StaticTextBlock;
            if (_TextControl == null)
            {
                _Log.Error("ChangeDeviceModeStatus :: ReadMeasurementTransducerBlockTagOutService : Control is NULL", LogType.Application);
                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                return;
            }
            // Warnings give way to the progress label for the rest of the operation.
            HideOrShowCOntrol("AUTOWarningMessage", false);
            HideOrShowCOntrol("OOSWarningMessage", false);
            HideOrShowCOntrol("OOSModeControl", true);

            IDeviceBase device = Controller.Device;
            // Uses the same feature tests as Enter, so the action taken matches the warning the
            // user saw.
            if (device.IsFeatureEnabled("IsResourceBlockAUTO") == true)
            {
                ResourceBlockOutOfService();
            }
            else if (device.IsFeatureEnabled("IsResourceBlockOOS") == true)
            {
                ResourceBlockAutoService();
            }
            else
            {
                // Neither mode is reported, so the method goes to the abort page instead of
                // changing anything.
                Wizard.AddMethodPage("BadStatusAbortPage");
                _CallBack();
            }
        }

        /// <summary>
        /// Switches the Resource block to Out of Service, passing the Resource block target and
        /// actual parameter names to ChangeBlockModeStatus.
        /// </summary>
        private void ResourceBlockOutOfService()
        {
            ChangeBlockModeStatus changeToOSS = new ChangeBlockModeStatus(Controller, _Log);
            if (changeToOSS != null)
            {
                changeToOSS.ChangeToOOSMode(new ChangeBlockModeStatus.ResultCallback(delegate(bool resultCallback)
                {
                    if ((Controller == null || Wizard == null || Controller.Device == null))
                        return;

                    if (resultCallback == false)
                    {
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        _CallBack();
                        return;
                    }

                    if (_TextControl != null)
                    {
                        // An empty or missing resource string keeps the current label text.
                        string completedMsg = Controller.Device.ResourceProvider.GetString("res_RBBlockOOSCompletedMessage_LABEL");
                        if (!string.IsNullOrEmpty(completedMsg))
                        {
                            _TextControl.SetLabelText(completedMsg);
                        }

                        // The read response is not inspected. The read completing is what queues
                        // MethodCompletePage and advances the wizard.
                        ItemCollection confirmationparameters = new ItemCollection();
                        confirmationparameters.Add(new Item("MASS_FLOW_RATE"));
                        confirmationparameters.Add(new Item("VOLUME_FLOW_RATE"));
                        confirmationparameters.Add(new Item("DENSITY"));
                        confirmationparameters.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));

                        Controller.ReadAsync(new OperationContext() { Priority = Priorities.Low }, confirmationparameters,
                        new SOLRELIO.Delegates.DeviceReadCallback(delegate(ReadResponse readresponse)
                        {
                            if (Wizard == null)
                            {
                                return;
                            }
                            Wizard.AddMethodPage("MethodCompletePage");
                            _CallBack();
                        }));
                    }
                }), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.ResourceBlockTargetParam).ToString(),
                    EnumUtility.GetEnumDescription(DeviceBlockConfigParam.ResourceBlockActualParam).ToString());
            }
        }

        /// <summary>
        /// Mirrors ResourceBlockOutOfService for the switch back to Auto. It differs only in the
        /// change call, the failure page and the completion message key.
        /// </summary>
        private void ResourceBlockAutoService()
        {
            ChangeBlockModeStatus changeToAuto = new ChangeBlockModeStatus(Controller, _Log);
            if (changeToAuto != null)
            {
                changeToAuto.ChangeToAutoServiceMode(new ChangeBlockModeStatus.ResultCallback(delegate(bool resultCallback)
                {
                    if ((Controller == null || Wizard == null || Controller.Device == null))
                        return;

                    if (resultCallback == false)
                    {
                        // A failed switch to Auto goes to the page explaining that Auto could not
                        // be set.
                        Wizard.AddMethodPage("NotAbleToSetAutoPage");
                        _CallBack();
                        return;
                    }

                    if (_TextControl != null)
                    {
                        // Uses a different resource key from the Out of Service path, so each
                        // direction shows its own completion text.
                        string completedMsg = Controller.Device.ResourceProvider.GetString("res_RBBlockCompletedMessage_LABEL");
                        if (!string.IsNullOrEmpty(completedMsg))
                        {
                            _TextControl.SetLabelText(completedMsg);
                        }

                        ItemCollection confirmationparameters = new ItemCollection();
                        confirmationparameters.Add(new Item("MASS_FLOW_RATE"));
                        confirmationparameters.Add(new Item("VOLUME_FLOW_RATE"));
                        confirmationparameters.Add(new Item("DENSITY"));
                        confirmationparameters.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));

                        Controller.ReadAsync(new OperationContext() { Priority = Priorities.Low }, confirmationparameters,
                        new SOLRELIO.Delegates.DeviceReadCallback(delegate(ReadResponse readresponse)
                        {
                            if (Wizard == null)
                            {
                                return;
                            }
                            Wizard.AddMethodPage("MethodCompletePage");
                            _CallBack();
                        }));
                    }
                }), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.ResourceBlockTargetParam).ToString(),
                    EnumUtility.GetEnumDescription(DeviceBlockConfigParam.ResourceBlockActualParam).ToString());
            }
        }
    }
}
