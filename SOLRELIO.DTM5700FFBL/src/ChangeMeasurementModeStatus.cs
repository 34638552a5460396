/*
 * Drives a wizard page that switches the measurement transducer block between Auto and Out of
 * Service. Enter tests the device's IsMeasurementTBAUTO and IsMeasurementTBOOS feature flags to
 * decide which warning text is visible, then enables Next. OnNext stores the wizard callback,
 * swaps the warnings for the progress text, and asks ChangeBlockModeStatus to flip the block in
 * the direction the flags indicate. It passes the target and actual parameter names taken from the
 * DeviceBlockConfigParam descriptions. When the write succeeds, the progress label is updated and
 * four process values are re-read; the read's reply then queues MethodCompletePage and calls the
 * stored callback. A failed write instead queues the matching failure page. OnNext must run before
 * either block-mode method, because their callbacks use _CallBack and _TextControl, which OnNext
 * sets.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Core;
using SOLRELIO.UI;
using System.Resources;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Switches the measurement transducer block between Auto and Out of Service mode.
    /// </summary>
    public class ChangeMeasurementModeStatus : MethodPage
    {
        #region Private Members
        private bool _IsMethodCanceled = false;
        private string _TagValue = string.Empty;
        /// <summary>
        /// The OOSModeControl text block, looked up in OnNext. The mode-change callbacks write the
        /// result message into it, and they only continue to the follow-up read when it was found.
        /// </summary>
        private StaticTextBlock _TextControl;
        /// <summary>
        /// Wizard continuation captured in OnNext. Each completed path adds a page first and then
        /// invokes it, so the wizard moves to that page.
        /// </summary>
        private LoadNextCallback _CallBack;
        private int count = 0;
        #endregion Private Members


        /// <summary>
        /// Intializes a new instance of the ChangeMeasurementModeStatus class
        /// </summary>
        public ChangeMeasurementModeStatus(ILogger logger)
            : base(logger)
        {
        }
        /// <summary>
        /// Runs the method.
        /// </summary>
        public override void Enter()
        {

            // With no controller or device, no visibility is changed and the button state is left
            // as it was.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }


            // These flags are among those that ChangeModeStatusOptionFlow.GetFlow asks
            // ReadFeatures to verify. The Auto flag is tested first, so if both flags are enabled
            // the Auto branch wins.
            if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
            {
                // Block in Auto: only the OOS warning is shown.
                HideOrShowCOntrol("AUTOWarningMessage", false);
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else if (Controller.Device.IsFeatureEnabled("IsMeasurementTBOOS"))
            {
                // Block out of service: only the Auto warning is shown.
                HideOrShowCOntrol("OOSWarningMessage", false);
                HideOrShowCOntrol("AUTOWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            else
            {
                // Neither flag is enabled, so both warnings are shown. OnNext routes this case to
                // BadStatusAbortPage.
                HideOrShowCOntrol("OOSWarningMessage", true);
                HideOrShowCOntrol("AUTOWarningMessage", true);
                HideOrShowCOntrol("OOSModeControl", false);
            }
            // Next is enabled in all three branches.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Sets visibility only when the named control exists and is a StaticTextBlock. Missing
        /// controls and controls of other types are ignored without error.
        /// </summary>
        private void HideOrShowCOntrol(string name, bool status)
        {
            if (Controller == null)
            {
                return;
            }

            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock statictextBlock1 = control as StaticTextBlock;
                if (statictextBlock1 != null)
                {
                    statictextBlock1.Visible = status;
                }
            }
        }


        /// <summary>
        /// Whenever we click on the next button in a wizard, we can  
        /// update the UI page status to "in-progress" 
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Stored before the guard so that the asynchronous callbacks started below can reach
            // it.
            _CallBack = callback;
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Buttons stay disabled while the mode write is pending. They change again only
            // through the page added before _CallBack runs, or through the Cancel state below.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            // The as-cast yields null both when the control is missing and when it is not a
            // StaticTextBlock.
            _TextControl = Controller.GetControl("OOSModeControl") as StaticTextBlock;

            if (_TextControl == null)
            {
                _Log.Error("ChangeModeStatusOptionFlow :: ReadMeasurementTransducerBlockTagOutService : Control is NULL");
                // Without the progress text the page stops here. No page is added and the callback
                // is not invoked.
                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                return;
            }
            // Warnings are hidden and the progress text shown before the asynchronous write
            // starts.
            HideOrShowCOntrol("AUTOWarningMessage", false);
            HideOrShowCOntrol("OOSWarningMessage", false);
            HideOrShowCOntrol("OOSModeControl", true);

            // Same precedence as in Enter: the Auto flag is checked before the OOS flag.
            if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
            {
                // Defualt Blockmode is Auto.Hence Changed to OOS mode.
                MeasurementTBBlockOutOfService();
            }
            else if (Controller.Device.IsFeatureEnabled("IsMeasurementTBOOS"))
            {
                // Blockmode is OOS.Hence Changed back to Auto mode.
                MeasurementTBBlockAutoService();
            }
            else
            {
                // Neither flag is set, so no write is attempted. The abort page is queued and the
                // wizard advances at once.
                Wizard.AddMethodPage("BadStatusAbortPage");
                _CallBack();
            }
        }

        /// <summary>
        /// MeasurementTB Block OutOfService
        /// </summary>
        private void MeasurementTBBlockOutOfService()
        {
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);

            if (changeBlockModeStatus != null)
            {
                // The lambda receives the write result. The two trailing arguments are the
                // description strings of the measurement block's target and actual mode
                // parameters.
                changeBlockModeStatus.ChangeToOOSMode(
                (resultCallback) =>
                {
                    // The page may have been torn down while the write was pending. In that case
                    // nothing further happens and the callback is never invoked.
                    if (Controller == null || Wizard == null || Controller.Device == null)
                    {
                        return;
                    }
                    if (!resultCallback)
                    {
                        // The failure page is added before _CallBack so that the wizard lands on
                        // it.
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        _CallBack();
                        return;
                    }

                    if (_TextControl != null)
                    {
                        // The resource text is used as a format string, with "Measurement"
                        // substituted for {0}. An empty result leaves the existing label
                        // unchanged.
                        string message1_1 = string.Format(Controller.Device.ResourceProvider.GetString("TB_labelSetTOOOS"), "Measurement");

                        if (!string.IsNullOrEmpty(message1_1))
                        {
                            _TextControl.SetLabelText(message1_1);
                        }

                        // The flows, density and volume-flow unit code are re-read after the mode
                        // change. Only the arrival of the reply matters; its contents are not
                        // inspected.
                        ItemCollection collection = new ItemCollection();
                        collection.Add(new Item("MASS_FLOW_RATE"));
                        collection.Add(new Item("VOLUME_FLOW_RATE"));
                        collection.Add(new Item("DENSITY"));
                        collection.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));

                        // Low priority; the read only gates when the completion page is shown.
                        Controller.ReadAsync(new OperationContext() { Priority = Priorities.Low }, collection,
                            delegate(ReadResponse readresponse)
                            {
                                if (Wizard == null)
                                {
                                    return;
                                }
                                // MethodCompletePage is queued whatever the read returned.
                                Wizard.AddMethodPage("MethodCompletePage");
                                _CallBack();
                                return;
                            });
                    }

                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                   EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
            }
        }

        /// <summary>
        /// MeasurementTB Block AutoService
        /// </summary>
        private void MeasurementTBBlockAutoService()
        {
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);

            if (changeBlockModeStatus != null)
            {
                // Mirrors MeasurementTBBlockOutOfService but calls ChangeToAutoServiceMode, using
                // NotAbleToSetAutoPage on failure and the TB_resturnToAutoMode resource for the
                // label.
                changeBlockModeStatus.ChangeToAutoServiceMode(
                (resultCallback) =>
                {
                    // Skips everything, including the callback, if the page went away during the
                    // write.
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
                        // "Measurement" fills {0} of the resource text, as on the OOS path.
                        string message1_1 = string.Format(Controller.Device.ResourceProvider.GetString("TB_resturnToAutoMode"), "Measurement");

                        if (!string.IsNullOrEmpty(message1_1))
                        {
                            _TextControl.SetLabelText(message1_1);
                        }

                        ItemCollection collection = new ItemCollection();
                        collection.Add(new Item("MASS_FLOW_RATE"));
                        collection.Add(new Item("VOLUME_FLOW_RATE"));
                        collection.Add(new Item("DENSITY"));
                        collection.Add(new Item("StdOrSpclVolumeFlowRateUnitCode"));

                        Controller.ReadAsync(new OperationContext() { Priority = Priorities.Low }, collection,
                            delegate(ReadResponse readresponse)
                            {
                                if (Wizard == null)
                                {
                                    return;
                                }
                                // Reached only after the re-read answers, whatever its result.
                                Wizard.AddMethodPage("MethodCompletePage");
                                _CallBack();
                                return;
                            });
                    }

                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                   EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
            }
        }

      }

}
