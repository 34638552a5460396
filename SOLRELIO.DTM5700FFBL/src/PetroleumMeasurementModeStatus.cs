/*
 * Runs a wizard page that flips the mode of the block tied to the "IsPMTBAUTO" and "IsPMTBOOS"
 * device features. It requests out-of-service mode when the first feature is enabled, Auto mode
 * when the second is, and otherwise sends the wizard to an abort page. Enter just arranges the
 * warning labels and enables Next. OnNext records the wizard callback in _CallBack and delegates
 * the change to a new ChangeBlockModeStatus instance. One of two result handlers then either
 * queues a failure page, or sets the completion label, reads four process values and queues
 * MethodCompletePage, and finally invokes _CallBack.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class PetroleumMeasurementModeStatus : MethodPage
    {
        //Class variables
        private bool _IsMethodCanceled;
        /// <summary>
        /// Status label "OOSModeControl", captured by OnNext and updated with completion text by
        /// the result handlers.
        /// </summary>
        private StaticTextBlock _TextControl;
        /// <summary>
        /// Saved by OnNext so the later, asynchronous result handlers can advance the wizard; they
        /// assume OnNext has already set it.
        /// </summary>
        private UI.LoadNextCallback _CallBack;
        public PetroleumMeasurementModeStatus(ILogger logger)
            : base(logger)
        {

        }
        private int count = 0;
        private string _TagValue = string.Empty;
        /// <summary>
        /// Shows the warning that fits the current feature: the OOS warning with "IsPMTBAUTO", the
        /// Auto warning with "IsPMTBOOS", and both otherwise. The status label is kept hidden.
        /// Returns before enabling Next if the controller or device is absent.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            if (Controller.Device.IsFeatureEnabled("IsPMTBAUTO"))
            {
                HideOrShowCOntrol("AUTOWarningMessage", false);
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else if (Controller.Device.IsFeatureEnabled("IsPMTBOOS"))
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
        /// Only an existing StaticTextBlock has its visibility changed; a missing control or one of
        /// another type is skipped silently.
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
            // Buttons stay disabled while the change is pending; only the missing-label path
            // re-enables Next.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.Disabled);
            _TextControl = Controller.GetControl("OOSModeControl") as StaticTextBlock;
            // Without the label, the page logs an error, re-enables Next and returns without
            // invoking the callback, so the wizard does not move.
            if (_TextControl == null)
            {
                _Log.Error("ChangeDeviceModeStatus :: ReadMeasurementTransducerBlockTagOutService : Control is NULL", Util.LogType.Application);
                Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                return;
            }
            // The warnings are replaced by the status label before the request is sent.
            HideOrShowCOntrol("AUTOWarningMessage", false);
            HideOrShowCOntrol("OOSWarningMessage", false);
            HideOrShowCOntrol("OOSModeControl", true);
            // Checks the features in the same order as Enter, so the request fits the warning
            // shown: Auto leads to OOS, and OOS leads back to Auto.
            if (Controller.Device.IsFeatureEnabled("IsPMTBAUTO"))
            {
                PMTBBlockOutOfService();
            }
            else if (Controller.Device.IsFeatureEnabled("IsPMTBOOS"))
            {
                PMTBBlockAutoService();
            }
            else
            {
                // No matching feature, so the abort page is queued and the wizard advanced at
                // once, with no device call.
                Wizard.AddMethodPage("BadStatusAbortPage");
                _CallBack();
            }
        }
        /// <summary>
        /// Method to switch the Block To OOS mode
        /// </summary>
        private void PMTBBlockOutOfService()
        {
            ChangeBlockModeStatus _Handler = null;
            _Handler = new ChangeBlockModeStatus(Controller, _Log);
            if (_Handler != null)
            {
                // The target and actual parameter names are the enum descriptions of the PMTB
                // entries, and the lambda passes the boolean outcome through.
                _Handler.ChangeToOOSMode(resultCallback => PMTBBlockOutOfServiceResultCallback(resultCallback), DeviceBlockConfigParam.PMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.PMTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Method to switch the Block To Auto mode
        /// </summary>
        private void PMTBBlockAutoService()
        {
            ChangeBlockModeStatus _Handler = null;
            _Handler = new ChangeBlockModeStatus(Controller, _Log);
            if (_Handler != null)
            {
                _Handler.ChangeToAutoServiceMode(resultCallback => PMTBBlockAutoServiceResultCallback(resultCallback), DeviceBlockConfigParam.PMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.PMTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Method to handle the callback response of Block to Out Of Service
        /// </summary>
        /// <param name="resultCallback"></param>
        private void PMTBBlockOutOfServiceResultCallback(bool resultCallback)
        {
            // Returns without action if the page context is gone, so the wizard callback is not
            // invoked.
            if (Controller == null || Wizard == null || Controller.Device == null)
            {
                return;
            }
            // A failed change queues the error page and advances immediately, skipping the read.
            if (!resultCallback)
            {
                Wizard.AddMethodPage("NotAbleToSetOOSPage");
                _CallBack();
                return;
            }
            if (_TextControl != null)
            {
                // A non-empty resource string replaces the label text; an empty or missing one
                // leaves it unchanged.
                string _ResMode11 = Controller.Device.ResourceProvider.GetString("res_APIBlockOOSCompletedMessage_LABEL");
                if (!string.IsNullOrEmpty(_ResMode11))
                {
                    _TextControl.SetLabelText(_ResMode11);
                }
                // After success, the four listed items are read at high priority before the page
                // finishes.
                var itemCollection = new Data.ItemCollection();
                itemCollection.Add(new Item("MASS_FLOW_RATE"));
                itemCollection.Add(new Item("VOLUME_FLOW_RATE"));
                itemCollection.Add(new Item("DENSITY"));
                itemCollection.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));
                // The response is not examined. When the lambda runs, MethodCompletePage is queued
                // and then _CallBack advances the wizard.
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
        private void PMTBBlockAutoServiceResultCallback(bool resultCallback)
        {
            // Follows the out-of-service handler step for step, with a different failure page and
            // completion resource key.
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
                string _ResMode11 = Controller.Device.ResourceProvider.GetString("res_APIBlockCompletedMessage_LABEL");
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
