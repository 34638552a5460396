/*
 * Keeps the source-selection enumerations MAO_SRC_VAR and FO_SRC_VAR, and the units of the
 * MAO_VAR_LO and MAO_VAR_HI controls, in step with device value changes. DeviceValueChanged is the
 * entry point. A change to PAO_FLUID_TYPE, CM_EN, PM_EN or VOL_FLOW_TYPE re-fetches and
 * re-attaches both enumerations. A change to MAO_SRC_VAR goes to UpdateUnits, which looks up the
 * variable chosen by the current enum entry and copies its unit to the two range controls through
 * SetUnitDataItemForItem before refreshing the widget.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class mAOSourceEnumMediator : WidgetMediatorBase, IWidgetMediator
    {
        public mAOSourceEnumMediator(string name, IWidgetController dataConfiguration, ILogger logger) : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Called after a value has changed on the device.  The DataItem Value will be updated by the service.  Use this function
        /// to perform more complex actions based on value changes.
        /// </summary>
        /// <param name="sender">The Object that is the original sender of this event</param>
        /// <param name="eventArgs">SOLRELIO.Client.DataItemEventArgs</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Perform base class processing first.
            base.DeviceValueChanged(sender, eventArgs);

            // eventArgs.Item is used without a null check, so the event must carry an item.
            DataItem item = eventArgs.Item;

            // A change whose value is null triggers no refresh.
            if (((item.Name == "PAO_FLUID_TYPE") || (item.Name == "CM_EN") || (item.Name == "PM_EN") || (item.Name == "VOL_FLOW_TYPE")) && (null != item.Value))
            {
                // RefreshEnumItems looks up both enumeration items itself, whatever name it is
                // given, so each of these calls re-attaches both.
                RefreshEnumItems("MAO_SRC_VAR");
                RefreshEnumItems("FO_SRC_VAR");
            }

            if (item.Name == "MAO_SRC_VAR" && (null != item.Value))
            {
                UpdateUnits(eventArgs);
            }
        }

        /// <summary>
        /// Proceeds when at least one of the two items is an EnumDataItem with an enumeration name
        /// in its definition; the definition for each existing item is then fetched from the
        /// device.
        /// </summary>
        private void RefreshEnumItems(string name)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("mAOSourceEnumMediator :: RefreshEnumItems : Verification value is NULL");
                return;
            }

            EnumDataItem dataItemMAOSourceVar = _WidgetController.GetItem("MAO_SRC_VAR") as EnumDataItem;
            EnumDataItem dataItemFoSourceVar = _WidgetController.GetItem("FO_SRC_VAR") as EnumDataItem;
            if ((null != dataItemMAOSourceVar && (null != dataItemMAOSourceVar.Definition.Enum))
                || (null != dataItemFoSourceVar && (null != dataItemFoSourceVar.Definition.Enum)))
            {
                SOLRELIO.Common.EnumerationDefinition enumDefinition1 = (null != dataItemMAOSourceVar) ? _WidgetController.Device.GetEnumeration(dataItemMAOSourceVar.Definition.Enum) : null;
                SOLRELIO.Common.EnumerationDefinition enumDefinition2 = (null != dataItemFoSourceVar) ? _WidgetController.Device.GetEnumeration(dataItemFoSourceVar.Definition.Enum) : null;

                // If either lookup succeeds, each existing item gets its own result attached. An
                // error is logged, and nothing attached, only when both lookups return null.
                if (enumDefinition1 != null || enumDefinition2 != null)
                {
                    if (null != dataItemMAOSourceVar)
                        dataItemMAOSourceVar.AttachEnumeration(enumDefinition1);
                    if (null != dataItemFoSourceVar)
                        dataItemFoSourceVar.AttachEnumeration(enumDefinition2);
                }
                else
                {
                    _Log.Error("mAOSourceEnumMediator :: RefreshEnumItems : Verification value is Null.");
                }
            }
        }

        private void UpdateUnits(DataItemEventArgs eventArgs)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                return;
            }

            if (null != eventArgs && null != eventArgs.Item)
            {
                if (((eventArgs.Item.Name == "PAO_FLUID_TYPE") || (eventArgs.Item.Name == "CM_EN")
                    || (eventArgs.Item.Name == "PM_EN") || (eventArgs.Item.Name == "VOL_FLOW_TYPE") || (eventArgs.Item.Name == "MAO_SRC_VAR")))
                {
                    // Units come from the variable whose name is the selected enum entry's Name.
                    // For example, if the selected entry is named X and X's definition has a unit,
                    // that unit is applied to both MAO_VAR_LO and MAO_VAR_HI.
                    EnumDataItem enumItem = eventArgs.Item as EnumDataItem;

                    if (null != enumItem && null != enumItem.CurrentEnumDataValue)
                    {
                        SOLRELIO.Common.VariableDefinition variableDef = _WidgetController.Device.GetVariableDefinition(enumItem.CurrentEnumDataValue.Name);

                        if (null != variableDef)
                        {
                            SetUnitDataItemForItem("MAO_VAR_LO", variableDef.Unit);
                            SetUnitDataItemForItem("MAO_VAR_HI", variableDef.Unit);

                            // The refresh runs only after a definition was found; an unknown
                            // variable name leaves units and display unchanged.
                            _WidgetController.RefreshAsync();

                            return;
                        }
                    }
                    else
                    {
                        _Log.Error("mAOSourceEnumMediator :: UpdateUnits : Verification value is Null.");
                    }
                }
            }
        }

        private void SetUnitDataItemForItem(string itemName, string unit)
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                return;
            }

            // Missing controls, and controls other than TextControl, are skipped silently.
            IControl item = _WidgetController.GetControl(itemName);

            if (item is TextControl)
            {
                TextControl userItem = item as TextControl;

                if (null != userItem)
                {
                    // A null or empty unit is replaced by an empty string, so the control always
                    // receives a non-null unit string.
                    if (!string.IsNullOrEmpty(unit))
                    {
                        userItem.SetUnitDataItem(unit);
                    }
                    else
                    {
                        userItem.SetUnitDataItem("");
                    }
                }
            }
        }
    }
}
