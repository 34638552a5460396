/*
 * Runs a wizard page that flips the mode of the block tied to the "IsCMTBAUTO" and "IsCMTBOOS"
 * device features. If the first feature is enabled it requests out-of-service mode, if the second
 * it requests Auto mode, and otherwise it routes the wizard to an abort page. Enter only sets
 * which warning labels are visible and enables Next. OnNext stores the wizard callback in
 * _CallBack and passes the change to a fresh ChangeBlockModeStatus instance. Its outcome arrives
 * in one of two result handlers, which queue a failure page, or update the status label, read four
 * process values and queue MethodCompletePage, and then invoke _CallBack.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class ConcentrationMeasurementModeStatus : MethodPage
    {
        //Class variables
        private bool _IsMethodCanceled;
        /// <summary>
        /// Status label "OOSModeControl", looked up in OnNext and given the completion text by the
        /// result handlers.
        /// </summary>
        private StaticTextBlock _TextControl;
        /// <summary>
        /// Continuation saved by OnNext; the result handlers run later and use it to move the
        /// wizard on, so they depend on OnNext having run first.
        /// </summary>
        private UI.LoadNextCallback _CallBack;
        public ConcentrationMeasurementModeStatus(ILogger logger)
            : base(logger)
        {

        }
        private int count = 0;
        private string _TagValue = string.Empty;
        /// <summary>
        /// Shows the warning for the current feature: the OOS warning with "IsCMTBAUTO", the Auto
        /// warning with "IsCMTBOOS", and both when neither is enabled. The status label stays
        /// hidden here. With no controller or device it returns before Next is enabled.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            if (Controller.Device.IsFeatureEnabled("IsCMTBAUTO"))
            {
                HideOrShowCOntrol("AUTOWarningMessage", false);
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else if (Controller.Device.IsFeatureEnabled("IsCMTBOOS"))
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
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
        }
        /// <summary>
        /// Changes visibility only for an existing StaticTextBlock; a missing or differently typed
        /// control is ignored without error.
        /// </summary>
        private void HideOrShowCOntrol(string name, bool status)
        {
            var control = Controller.GetControl(name);
            if (control != null)
            {
                var controllabel = control as StaticTextBlock;
                if (controllabel != null)
                { controllabel.Visible = status; }
            }
        }
        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            _CallBack = callback;
            // Buttons remain disabled while the request runs; only the missing-label branch below
            // re-enables Next.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);
            _TextControl = Controller.GetControl("OOSModeControl") as StaticTextBlock;
            // If the label is missing, the page logs, turns Next back on and returns without
            // invoking the callback, leaving the wizard on this page.
            if (_TextControl == null)
            {
                _Log.Error("ChangeDeviceModeStatus :: ReadMeasurementTransducerBlockTagOutService : Control is NULL", Util.LogType.Application);
                Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                return;
            }
            // Both warnings give way to the status label before any request is made.
            HideOrShowCOntrol("AUTOWarningMessage", false);
            HideOrShowCOntrol("OOSWarningMessage", false);
            HideOrShowCOntrol("OOSModeControl", true);
            // Uses the same feature order as Enter so the action matches the displayed warning: an
            // Auto block is taken out of service, and an OOS block is returned to Auto.
            if (Controller.Device.IsFeatureEnabled("IsCMTBAUTO"))
            {
                CMTBBlockOutOfService();
            }
            else if (Controller.Device.IsFeatureEnabled("IsCMTBOOS"))
            {
                CMTBBlockAutoService();
            }
            else
            {
                // With neither feature enabled, the abort page is queued and the wizard advanced
                // straight away, without contacting the device.
                Wizard.AddMethodPage("BadStatusAbortPage");
                _CallBack();
            }
        }
        /// <summary>
        /// Method to switch the Block To OOS mode
        /// </summary>
        private void CMTBBlockOutOfService()
        {
            ChangeBlockModeStatus _Handler = null;
            _Handler = new ChangeBlockModeStatus(Controller, _Log);
            if (_Handler != null)
            {
                // Passes the enum descriptions of the CMTB target and actual entries as parameter
                // names; the lambda relays the boolean result.
                _Handler.ChangeToOOSMode(resultCallback => CMTBBlockOutOfServiceResultCallback(resultCallback), DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Method to switch the Block To Auto mode
        /// </summary>
        private void CMTBBlockAutoService()
        {
            ChangeBlockModeStatus _Handler = null;
            _Handler = new ChangeBlockModeStatus(Controller, _Log);
            if (_Handler != null)
            {
                _Handler.ChangeToAutoServiceMode(resultCallback => CMTBBlockAutoServiceResultCallback(resultCallback), DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Method to handle the callback response of Block to Out Of Service
        /// </summary>
        /// <param name="resultCallback"></param>
        private void CMTBBlockOutOfServiceResultCallback(bool resultCallback)
        {
            // If the page context has been cleared, it returns quietly and the wizard callback is
            // never called.
            if (Controller == null || Wizard == null || Controller.Device == null)
            {
                return;
            }
            // On failure the matching error page is queued and the wizard advanced, with no read.
            if (!resultCallback)
            {
                Wizard.AddMethodPage("NotAbleToSetOOSPage");
                _CallBack();
                return;
            }
            if (_TextControl != null)
            {
                // The label text changes only when the resource lookup yields a non-empty string;
                // otherwise the earlier text stays.
                string _ResMode11 = Controller.Device.ResourceProvider.GetString("res_CMBlockOOSCompletedMessage_LABEL");
                if (!string.IsNullOrEmpty(_ResMode11))
                {
                    _TextControl.SetLabelText(_ResMode11);
                }
                // Four items are read at high priority after a successful change, before the page
                // completes.
                var itemCollection = new Data.ItemCollection();
                itemCollection.Add(new Item("MASS_FLOW_RATE"));
                itemCollection.Add(new Item("VOLUME_FLOW_RATE"));
                itemCollection.Add(new Item("DENSITY"));
                itemCollection.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));
                // The read response is ignored. When the lambda fires, MethodCompletePage is
                // queued ahead of the _CallBack call.
                Controller.ReadAsync(new OperationContext() { Priority = Core.Priorities.High }, itemCollection, readresponse =>
                {
                    if (Wizard == null)
                    {
                        return;
                    }
                    Wizard.AddMethodPage("MethodCompletePage");
                    _CallBack();
                }
                );
            }
        }
        /// <summary>
        /// Method to handle the callback response of Block to Auto mode
        /// </summary>
        /// <param name="resultCallback"></param>
        private void CMTBBlockAutoServiceResultCallback(bool resultCallback)
        {
            // Same flow as the out-of-service handler, with its own failure page and completion
            // resource key.
            if (Controller == null || Wizard == null || Controller.Device == null)
            {
                return;
            }
            if (!resultCallback)
            {
                Wizard.AddMethodPage("NotAbleToSetAutoPage");
                _CallBack(); return;
            }
            if (_TextControl != null)
            {
                string _ResMode11 = Controller.Device.ResourceProvider.GetString("res_CMBlockCompletedMessage_LABEL");
                if (!string.IsNullOrEmpty(_ResMode11))
                {
                    _TextControl.SetLabelText(_ResMode11);
                }
                var itemCollection = new Data.ItemCollection();
                itemCollection.Add(new Item("MASS_FLOW_RATE"));
                itemCollection.Add(new Item("VOLUME_FLOW_RATE"));
                itemCollection.Add(new Item("DENSITY"));
                itemCollection.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));
                Controller.ReadAsync(new OperationContext() { Priority = Core.Priorities.High }, itemCollection, readresponse =>
                {
                    if (Wizard == null)
                    {
                        return;
                    }
                    Wizard.AddMethodPage("MethodCompletePage");
                    _CallBack();
                }
                );
            }
        }

    }
}
