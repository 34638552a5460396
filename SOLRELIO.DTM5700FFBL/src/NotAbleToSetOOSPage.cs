/*
 * Shows a finish-only page saying a block could not be put Out of Service, naming the block in the
 * message. Enter picks the display name from the controller's method name, and UpdateLabelText
 * substitutes it into the localized text of the label control.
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
    public class NotAbleToSetOOSPage : MethodPage
    {
        #region "constructor"
        public NotAbleToSetOOSPage(ILogger logger)
            : base(logger)
        #endregion
        {
        }

        public override void Enter()
        {
            base.Enter();
            // If the controller, its resource provider or the method name is missing, the label is
            // left as it is.
            if (Controller == null || Controller.ResourceProvider == null || String.IsNullOrEmpty(Controller.Name))
                return;

            // Only Finish remains available, because the method cannot continue from here.
            Wizard.SetActionButtonState(MethodPageButtonState.Finish);

            // Each known method name maps to one display name; any other name leaves the label
            // untouched.
            switch (Controller.Name)
            {
                case "MeasurementBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_out_label", "Measurement");
                    break; ;
                case "DeviceBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_out_label", "Device");
                    break;
                case "TotalizerInventoryBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_out_label", "Total Inventory");
                    break;
                case "MeterVerificationBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_out_label", "Meter Verification");
                    break;
                case "PMBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_out_label", "API Referral");
                    break;
                case "CMBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_out_label", "Concentration Measurement");
                    break;
                case "APMBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_out_label", "Advance Phase Measurement");
                    break;
            }
        }

        /// <summary>
        /// The control name is also the resource key. The resource string serves as the format
        /// pattern and objectName fills its placeholder. Missing or non-StaticTextBlock controls
        /// are ignored.
        /// </summary>
        private void UpdateLabelText(string controlName, string objectName)
        {
            IControl textControl = Controller.GetControl(controlName);
            if (textControl != null)
            {
                StaticTextBlock text = textControl as StaticTextBlock;
                if (text != null)
                    text.SetLabelText(String.Format(Controller.ResourceProvider.GetString(controlName), objectName));
            }
        }
    }
}
