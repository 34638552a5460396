/*
 * Shows the unit text for the process variable that an enum item currently selects. The selected
 * value names a device variable. That variable's configured unit variable is read in one
 * asynchronous request, together with the unit's special-unit variable when one is configured. The
 * callback then passes SetUnitText either the special-unit text it read or the text that the
 * device configuration maps the unit code to.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    partial class SpecialUnitMediator
    {
        /// <summary>
        /// Shows the unit of the process variable that the source item selects on the controls:
        /// the unit item's text, or for a special unit (253, 255) the text of its special unit item.
        /// </summary>
        private void HandlePVUnit(string sourceItemName, string[] controls)
        {
            EnumDataItem source = _WidgetController.GetItem(sourceItemName) as EnumDataItem;
            // A missing item or an empty selection gives null here, so the controls are cleared
            // below.
            VariableDefinition pv = source == null || source.CurrentEnumDataValue == null ? null : _Device.GetVariableDefinition(source.CurrentEnumDataValue.Name);
            if (pv == null || string.IsNullOrEmpty(pv.Unit))
            {
                SetUnitText(controls, string.Empty);
                return;
            }
            VariableDefinition unit = _Device.GetVariableDefinition(pv.Unit);
            var items = new ItemCollection();
            items.Add(new Item(pv.Unit));
            if (unit != null && !string.IsNullOrEmpty(unit.SpecialUnit))
            {
                items.Add(new Item(unit.SpecialUnit));
            }
            _Device.ReadAsync(new OperationContext(), items, response =>
            {
                // On a failed or empty read the controls keep their previous text, and only a log
                // entry is written.
                if (response == null || response.ResultCollection == null || !response.ResultCollection.Contains(pv.Unit) || response.ResultCollection[pv.Unit].Value == null)
                {
                    _Log.Error(string.Format("SpecialUnitMediator :: HandlePVUnit : no unit read for {0}", pv.Name), LogType.FileOnly);
                    return;
                }
                int code;
                // If the value does not parse, code stays 0, which is never special, so the
                // configured unit text is used.
                int.TryParse(response.ResultCollection[pv.Unit].Value.ToString(), out code);
                bool special = (code == 253 || code == 255) && unit != null && response.ResultCollection.Contains(unit.SpecialUnit ?? string.Empty);
                SetUnitText(controls, special
                    ? string.Format("{0}", response.ResultCollection[unit.SpecialUnit].Value)
                    : _Device.ResourceProvider.GetString(_Device.FDADeviceConfiguration.GetUnitText(pv.Name, code)));
            });
        }
    }
}
