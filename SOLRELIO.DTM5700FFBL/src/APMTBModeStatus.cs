/*
 * Runs a wizard page that flips the mode of the block tied to the "IsAPMTBAUTO" and "IsAPMTBOOS"
 * device features. If the first feature is enabled it requests out-of-service mode, if the second
 * it requests Auto mode, and otherwise it sends the wizard to an abort page. Enter only chooses
 * which warning labels are visible and enables Next. The work starts in OnNext, which saves the
 * wizard callback in _CallBack and hands the change to a new ChangeBlockModeStatus instance. The
 * outcome reaches one of two result handlers, which queue a failure page, or relabel the status
 * text, read four process values and queue MethodCompletePage, before invoking _CallBack.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class APMTBModeStatus : MethodPage
    {
        //Class variables
        private bool _IsMethodCanceled;
        /// <summary>
        /// Status label "OOSModeControl", fetched in OnNext and relabelled by the result handlers
        /// after a successful mode change.
        /// </summary>
        private StaticTextBlock _TextControl;
        /// <summary>
        /// Wizard continuation saved by OnNext so the asynchronous result handlers can advance the
        /// wizard later; those handlers rely on OnNext having set it.
        /// </summary>
        private UI.LoadNextCallback _CallBack;
        public APMTBModeStatus(ILogger logger)
            : base(logger)
        {

        }
        private int count = 0;
        private string _TagValue = string.Empty;
        /// <summary>
        /// Shows only the warning that matches the current feature: the OOS warning with
        /// "IsAPMTBAUTO", the Auto warning with "IsAPMTBOOS", and both when neither is enabled. The
        /// status label stays hidden until Next is pressed. Returns before enabling Next when no
        /// controller or device is available.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            if (Controller.Device.IsFeatureEnabled("IsAPMTBAUTO"))
            {
                HideOrShowCOntrol("AUTOWarningMessage", false);
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else if (Controller.Device.IsFeatureEnabled("IsAPMTBOOS"))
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
        /// Sets Visible on the named control only if it exists and is a StaticTextBlock; a missing
        /// control or one of another type is left untouched without error.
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
            // Buttons stay disabled while the request is pending; only the missing-label path
            // below turns Next back on.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);
            _TextControl = Controller.GetControl("OOSModeControl") as StaticTextBlock;
            // Without the label, the page logs, re-enables Next and returns without calling the
            // callback, so the wizard stays on this page.
            if (_TextControl == null)
            {
                _Log.Error("ChangeDeviceModeStatus :: ReadMeasurementTransducerBlockTagOutService : Control is NULL", Util.LogType.Application);
                Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                return;
            }
            // Both warnings are hidden and the status label is shown, whichever branch follows.
            HideOrShowCOntrol("AUTOWarningMessage", false);
            HideOrShowCOntrol("OOSWarningMessage", false);
            HideOrShowCOntrol("OOSModeControl", true);
            // Checks the features in the same order as Enter, so the request matches the warning
            // the user saw: Auto goes to OOS, and OOS goes back to Auto.
            if (Controller.Device.IsFeatureEnabled("IsAPMTBAUTO"))
            {
                APMTBBlockOutOfService();
            }
            else if (Controller.Device.IsFeatureEnabled("IsAPMTBOOS"))
            {
                APMTBBlockAutoService();
            }
            else
            {
                // Neither feature is enabled, so the abort page is queued and the wizard advances
                // at once, with no device request.
                Wizard.AddMethodPage("BadStatusAbortPage");
                _CallBack();
            }

        }
        /// <summary>
        /// Method to switch the Block To OOS mode
        /// </summary>
        private void APMTBBlockOutOfService()
        {
            ChangeBlockModeStatus _Handler = null;
            _Handler = new ChangeBlockModeStatus(Controller, _Log);
            if (_Handler != null)
            {
                // The target and actual parameter names are the enum descriptions of the APMTB
                // entries, and the lambda forwards the boolean outcome.
                _Handler.ChangeToOOSMode(resultCallback => APMTBBlockOutOfServiceResultCallback(resultCallback), DeviceBlockConfigParam.APMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.APMTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Method to switch the Block To Auto mode
        /// </summary>
        private void APMTBBlockAutoService()
        {
            ChangeBlockModeStatus _Handler = null;
            _Handler = new ChangeBlockModeStatus(Controller, _Log);
            if (_Handler != null)
            {
                _Handler.ChangeToAutoServiceMode(resultCallback => APMTBBlockAutoServiceResultCallback(resultCallback), DeviceBlockConfigParam.APMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.APMTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Method to handle the callback response of Block to Out Of Service
        /// </summary>
        /// <param name="resultCallback"></param>
        private void APMTBBlockOutOfServiceResultCallback(bool resultCallback)
        {
            // Returns silently if the page context is gone; in that case _CallBack is never
            // invoked.
            if (Controller == null || Wizard == null || Controller.Device == null)
            {
                return;
            }
            // A false result queues the failure page and advances at once, skipping the read.
            if (!resultCallback)
            {
                Wizard.AddMethodPage("NotAbleToSetOOSPage");
                _CallBack();
                return;
            }
            if (_TextControl != null)
            {
                // The label is only replaced when the resource string is non-empty, so a missing
                // resource keeps the earlier text.
                string _ResMode11 = Controller.Device.ResourceProvider.GetString("res_APMBlockOOSCompletedMessage_LABEL");
                if (!string.IsNullOrEmpty(_ResMode11))
                {
                    _TextControl.SetLabelText(_ResMode11);
                }
                // After a successful change, the four listed items are read at high priority
                // before the page completes.
                var itemCollection = new Data.ItemCollection();
                itemCollection.Add(new Item("MASS_FLOW_RATE"));
                itemCollection.Add(new Item("VOLUME_FLOW_RATE"));
                itemCollection.Add(new Item("DENSITY"));
                itemCollection.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));
                // The read response is not inspected. Once the lambda runs, MethodCompletePage is
                // queued before _CallBack advances the wizard.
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
        private void APMTBBlockAutoServiceResultCallback(bool resultCallback)
        {
            // Mirrors the out-of-service handler and differs only in the failure page and the
            // completion resource string.
            if (Controller == null || Wizard == null || Controller.Device == null)
            {
                return;
            }
            if (!resultCallback)
            {
                Wizard.AddMethodPage("NotAbleToSetAutoPage");
                _CallBack();
                return;
            }
            if (_TextControl != null)
            {
                string _ResMode11 = Controller.Device.ResourceProvider.GetString("res_APMBlockCompletedMessage_LABEL");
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
