/*
 * Locks and unlocks low-cutoff text fields while their unit setting is being changed. When the
 * user edits one of four unit items to a value that differs from the device value,
 * UserValueChanged disables the matching cutoff control. When that unit item's device value
 * changes, DeviceValueChanged enables the control again. Both handlers call the base
 * implementation first and route the change through EnableOrDisableCuttOffControl, which looks the
 * control up by name on the shared widget controller.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    class CutOffControlMediator : WidgetMediatorBase
    {
        public CutOffControlMediator(string name, IWidgetController dataConfiguration, ILogger logger)
          : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Pairs each unit item with one cutoff control: StdOrSpclMassFlowRateUnitCode with
        /// MFLOW_LOW_CUTOFF, StdOrSpclVolumeFlowRateUnitCode with VFLOW_LOW_CUTOFF, GSV_FLOW_UNITS
        /// with GSV_CUTOFF, and DENSITY_UNIT with DENSITY_LOW_CUTOFF.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // The base handler has already run when this guard returns. So for items with no name,
            // or with a null edited or device value, only the cutoff handling is skipped.
            if (eventArgs.Item == null || string.IsNullOrEmpty(eventArgs.Item.Name) || eventArgs.Item.DeviceValue == null || eventArgs.Item.Value == null)
            {
                _Log.Error("CutOffControlMediator :: UserValueChanged : Item Not Found");
                return;
            }

            if (eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" || eventArgs.Item.Name == "StdOrSpclVolumeFlowRateUnitCode" || eventArgs.Item.Name == "GSV_FLOW_UNITS"  || eventArgs.Item.Name == "DENSITY_UNIT")
            {
                // Editing only disables the field. Setting the unit back to the device value does
                // not re-enable it here; that is left to DeviceValueChanged.
                if (eventArgs.Item.Value != null && eventArgs.Item.DeviceValue != null && eventArgs.Item.Value != eventArgs.Item.DeviceValue)
                {
                    switch (eventArgs.Item.Name)
                    {
                        case "StdOrSpclMassFlowRateUnitCode":
                            EnableOrDisableCuttOffControl("MFLOW_LOW_CUTOFF", false);
                            break;
                        case "StdOrSpclVolumeFlowRateUnitCode":
                            EnableOrDisableCuttOffControl("VFLOW_LOW_CUTOFF", false);
                            break;
                        case "GSV_FLOW_UNITS":
                            EnableOrDisableCuttOffControl("GSV_CUTOFF", false);
                            break;
                        case "DENSITY_UNIT":
                            EnableOrDisableCuttOffControl("DENSITY_LOW_CUTOFF", false);
                            break;
                        default:
                            _Log.Error("EnableOrDisableCuttOffControl: Control Not Found");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Any device-value update of a listed unit item re-enables its cutoff control, whether or
        /// not it matches the user's edit. The field therefore stays disabled until the device side
        /// reports a change.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item == null || string.IsNullOrEmpty(eventArgs.Item.Name) || eventArgs.Item.DeviceValue == null || eventArgs.Item.Value == null)
            {
                _Log.Error("CutOffControlMediator :: UserValueChanged : Item Not Found");
                return;
            }

            if (eventArgs.Item.Name == "StdOrSpclMassFlowRateUnitCode" || eventArgs.Item.Name == "StdOrSpclVolumeFlowRateUnitCode" || eventArgs.Item.Name == "GSV_FLOW_UNITS" || eventArgs.Item.Name == "DENSITY_UNIT")
            {
                // Re-enabling requires both the edited and device values to be present at the time
                // of the event.
                if (eventArgs.Item.Value != null && eventArgs.Item.DeviceValue != null)
                {
                    // Uses the same name-to-control pairing as UserValueChanged. A unit item added
                    // to one switch needs the same entry in the other switch and in the name check
                    // above.
                    switch (eventArgs.Item.Name)
                    {
                        case "StdOrSpclMassFlowRateUnitCode":
                            EnableOrDisableCuttOffControl("MFLOW_LOW_CUTOFF", true);
                            break;
                        case "StdOrSpclVolumeFlowRateUnitCode":
                            EnableOrDisableCuttOffControl("VFLOW_LOW_CUTOFF", true);
                            break;
                        case "GSV_FLOW_UNITS":
                            EnableOrDisableCuttOffControl("GSV_CUTOFF", true);
                            break;
                        case "DENSITY_UNIT":
                            EnableOrDisableCuttOffControl("DENSITY_LOW_CUTOFF", true);
                            break;
                        default:
                            _Log.Error("EnableOrDisableCuttOffControl: Control Not Found");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only TextControl instances are toggled, and a name that resolves to another control type
        /// is ignored silently. A missing controller or control is logged.
        /// </summary>
        private void EnableOrDisableCuttOffControl(string name, bool status)
        {
            if (_WidgetController == null)
            {
                _Log.Error("CutOffControlMediator :: EnableOrDisableCuttOffControl : Controller value is NULL");
                return;
            }

            var control = _WidgetController.GetControl(name);
            if (control == null)
            {
                _Log.Error("CutOffControlMediator :: EnableOrDisableCuttOffControl : Control is NULL");
                return;
            }

            var textControl = control as TextControl;
            if (textControl != null)
            {
                textControl.Enabled = status;
            }
        }
    }
}
