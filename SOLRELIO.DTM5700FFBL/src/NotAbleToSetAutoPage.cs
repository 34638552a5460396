/*
 * Shows a finish-only page saying a block could not be returned to Auto mode, with that block's
 * display name filled into the message. Enter maps the controller's method name to a display name.
 * UpdateLabelText then formats the label's resource string with it.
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
    public class NotAbleToSetAutoPage : MethodPage
    {
        #region "constructor"
        public NotAbleToSetAutoPage(ILogger logger)
            : base(logger)
        #endregion
        {
        }

        public override void Enter()
        {
            base.Enter();
            if (Controller == null || Controller.ResourceProvider == null || String.IsNullOrEmpty(Controller.Name) || Wizard == null)
                return;

            // Finish is the only action offered, so this page ends the method.
            Wizard.SetActionButtonState(MethodPageButtonState.Finish);

            // A method name not listed here leaves the label text unchanged.
            switch (Controller.Name)
            {
                case "MeasurementBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_Auto_label", "Measurement");
                    break; ;
                case "DeviceBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_Auto_label", "Device");
                    break;
                case "TotalizerInventoryBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_Auto_label", "Total Inventory");
                    break;
                case "MeterVerificationBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_Auto_label", "Meter Verification");
                    break;
                case "PMBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_Auto_label", "API Referral");
                    break;
                case "CMBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_Auto_label", "Concentration Measurement");
                    break;
                case "APMBlkModeStatusChangeMethod":
                    UpdateLabelText("TB_blk_not_Auto_label", "Advance Phase Measurement");
                    break;
            }
        }

        /// <summary>
        /// The control name doubles as the resource key. Its localized string is used as a
        /// String.Format pattern whose placeholder receives objectName; for example,
        /// DeviceBlkModeStatusChangeMethod supplies "Device". A control that is missing or is not a
        /// StaticTextBlock is skipped silently.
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
