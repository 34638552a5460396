/*
 * Runs a wizard step that switches the transducer block selected by the IsDeviceTBAUTO and
 * IsDeviceTBOOS features between out-of-service and automatic mode. Enter reads the two flags to
 * pick which warning text to show, then enables Next. OnNext repeats the same flag check and
 * starts the matching ChangeBlockModeStatus call. On success, the result lambda updates the
 * OOSModeControl label, reads four process items at high priority, and when that read completes
 * queues MethodCompletePage and invokes the stored wizard callback; on failure it queues an error
 * page instead. OnNext sets _CallBack and _TextControl and the lambdas read them, so OnNext must
 * run before either mode change.
 */
using System.Windows;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class ChangeDeviceModeStatus : MethodPage
    {
        private bool _IsMethodCanceled = false;
        /// <summary>
        /// Progress label, filled in OnNext and written by the success lambdas; if it is null,
        /// those lambdas skip both the label update and the read.
        /// </summary>
        private StaticTextBlock _TextControl = null;
        /// <summary>
        /// object for Loadnextcallback
        /// </summary>
        private LoadNextCallback _CallBack = null;
        private string _TagValue = string.Empty;
        private int count = 0;

        public ChangeDeviceModeStatus(ILogger logger)
            : base(logger)
        {
        }

        #region Page Lifecycle Methods

        /// <summary>
        /// Called when the parent Wizard page is loaded.
        /// </summary>
        public override void Enter()
        {
            // With no controller or device, Enter returns before touching the wizard, so the
            // action button keeps whatever state it had.
            if (Controller == null || Controller.Device == null)
                return;

            // IsDeviceTBAUTO shows only OOSWarningMessage, which matches the ChangeToOOSMode call
            // OnNext makes for that flag. IsDeviceTBOOS shows only AUTOWarningMessage, which
            // matches ChangeToAutoServiceMode. IsDeviceTBAUTO is tested first, so it wins when
            // both are on.
            if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
            {
                HideOrShowCOntrol("AUTOWarningMessage", false);
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else if (Controller.Device.IsFeatureEnabled("IsDeviceTBOOS"))
            {
                HideOrShowCOntrol("OOSWarningMessage", false);
                HideOrShowCOntrol("AUTOWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);

            }
            else
            {
                // When neither flag is set, both warnings show, and OnNext will route to
                // BadStatusAbortPage.
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("AUTOWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }

            // Next is enabled in all three branches, including the one where OnNext can only
            // abort.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Sets visibility only when the named control exists and is a StaticTextBlock; a missing
        /// name or another control type is ignored silently.
        /// </summary>
        private void HideOrShowCOntrol(string name, bool status)
        {
            if (Controller == null)
                return;

            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock textblock = control as StaticTextBlock;
                if (textblock != null)
                {
                    textblock.Visible = status;
                }
            }
        }


        /// <summary>
        /// Called when the Next button of the parent wizard has been clicked.  You must invoke
        /// the callback, perhaps after performing some validation.
        /// </summary>
        /// <param name="callback">Callback to invoke when the method is complete.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
                return;

            // Kept in a field so the completion lambdas below can advance the wizard. Each
            // finishing path calls AddMethodPage before invoking it, so the wizard has a next
            // page.
            _CallBack = callback;
            // Keeps the action button inactive while the mode change runs; in this class only the
            // missing-label path below sets it back to Next.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);


            _TextControl = Controller.GetControl("OOSModeControl") as StaticTextBlock;

            // Without the label, the error is logged, Next is re-enabled and the callback is not
            // invoked, so the wizard stays on this page.
            if (_TextControl == null)
            {
                _Log.Error("ChangeDeviceModeStatus :: ReadMeasurementTransducerBlockTagOutService : Control is NULL", LogType.Application);
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
                return;
            }

            // Replaces both warnings with the progress label before any device call starts.
            HideOrShowCOntrol("AUTOWarningMessage", false);
            HideOrShowCOntrol("OOSWarningMessage", false);
            HideOrShowCOntrol("OOSModeControl", true);

            // Uses the same flag order as Enter, so the action taken matches the warning the user
            // saw.
            if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
            {
                DeviceTBBlockOutOfService();
            }
            else if (Controller.Device.IsFeatureEnabled("IsDeviceTBOOS"))
            {
                DeviceTBBlockAutoService();
            }
            else
            {
                // Neither mode flag matched, so the step ends on BadStatusAbortPage without any
                // device call.
                Wizard.AddMethodPage("BadStatusAbortPage");
                _CallBack.Invoke();
            }
        }

        /// <summary>
        /// Function to call device change to OOS mode
        /// </summary>
        private void DeviceTBBlockOutOfService()
        {
            ChangeBlockModeStatus updateOOSStatus = new ChangeBlockModeStatus(Controller, _Log);

            if (updateOOSStatus != null)
            {
                // ChangeToOOSMode reports success as a bool to this lambda. The two trailing
                // arguments are the description strings of DeviceTBTargetParam and
                // DeviceTBActualParam, which name the block parameters the helper uses.
                updateOOSStatus.ChangeToOOSMode((resultCallback =>
                {
                    // If the page has lost its controller, wizard or device by the time the result
                    // arrives, the lambda returns and no page is queued.
                    if (Controller == null || Wizard == null || Controller.Device == null)
                        return;

                    if (resultCallback == false)
                    {
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        _CallBack.Invoke();
                        return;
                    }
                    else
                    {
                        if (_TextControl != null)
                        {
                            string labelText = string.Empty;

                            // Change to Block Mode is Completed
                            labelText = string.Format(Controller.Device.ResourceProvider.GetString("TB_labelSetTOOOS"), "Device");

                            // The TB_labelSetTOOOS text is formatted with "Device" as {0}, so a
                            // text such as "{0} done" becomes "Device done". An empty result
                            // leaves the label unchanged.
                            if (!string.IsNullOrEmpty(labelText))
                                _TextControl.SetLabelText(labelText);

                            // The four items are re-read after the mode change. The response is
                            // not inspected; the read callback only queues MethodCompletePage.
                            ItemCollection items = new ItemCollection();

                            items.Add(new Item("MASS_FLOW_RATE"));
                            items.Add(new Item("VOLUME_FLOW_RATE"));
                            items.Add(new Item("DENSITY"));
                            items.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));

                            Controller.ReadAsync(new OperationContext { Priority = Priorities.High }, items, new DeviceReadCallback((ReadResponse readresponse) =>
                            {
                                // Only Wizard is re-checked here, since this lambda uses nothing
                                // else on the page apart from _CallBack.
                                if (Wizard == null)
                                    return;

                                Wizard.AddMethodPage("MethodCompletePage");
                                _CallBack.Invoke();
                                return;
                            }));
                        }
                    }
                }), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Function to call device change to Auto mode
        /// </summary>
        private void DeviceTBBlockAutoService()
        {
            // This method checks Controller itself before creating the helper; the OOS path does
            // not.
            if (Controller == null)
                return;

            ChangeBlockModeStatus updateAutoStatus = new ChangeBlockModeStatus(Controller, _Log);

            if (updateAutoStatus != null)
            {
                // Same shape as the OOS path: ChangeToAutoServiceMode reports a bool and gets the
                // same target and actual parameter descriptions.
                updateAutoStatus.ChangeToAutoServiceMode((resultCallback =>
                {
                    if (Controller == null || Wizard == null || Controller.Device == null)
                        return;

                    if (resultCallback == false)
                    {
                        // A false result sends the wizard to NotAbleToSetAutoPage instead of the
                        // completion page.
                        Wizard.AddMethodPage("NotAbleToSetAutoPage");
                        _CallBack.Invoke();
                        return;
                    }
                    else
                    {
                        if (_TextControl != null)
                        {
                            string labelText = string.Empty;

                            // Change to Block Mode is Completed
                            labelText = string.Format(Controller.Device.ResourceProvider.GetString("TB_resturnToAutoMode"), "Device");

                            // The text here comes from TB_resturnToAutoMode, again with "Device"
                            // filling {0}.
                            if (!string.IsNullOrEmpty(labelText))
                                _TextControl.SetLabelText(labelText);

                            ItemCollection items = new ItemCollection();

                            items.Add(new Item("MASS_FLOW_RATE"));
                            items.Add(new Item("VOLUME_FLOW_RATE"));
                            items.Add(new Item("DENSITY"));
                            items.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));

                            // The same high-priority re-read of four items; the read's completion,
                            // not its content, queues MethodCompletePage.
                            Controller.ReadAsync(new OperationContext { Priority = Priorities.High }, items, new DeviceReadCallback((ReadResponse readresponse) =>
                            {
                                if (Wizard == null)
                                    return;

                                Wizard.AddMethodPage("MethodCompletePage");
                                _CallBack.Invoke();
                                return;
                            }));
                        }
                    }
                }), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
        }
        #endregion

    }
}
