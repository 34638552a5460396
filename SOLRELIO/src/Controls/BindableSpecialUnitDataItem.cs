using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A bindable Variable Unit special unit data item.
    /// </summary>
    public class BindableSpecialUnitDataItem : EnumDataItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BindableSpecialUnitDataItem" /> class.
        /// </summary>
        /// <param name="dataItemDefinition">The data item related to the pv unit.</param>
        /// <param name="device">The device.</param>
        /// <param name="stringProvider">The string provider.</param>
        /// <param name="logger">The logger.</param>
        public BindableSpecialUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Gets the formated text.
        /// </summary>
        public override void GetFormatedText()
        {
            // With no value or no device, Text keeps its previous content, because the base
            // formatting is not called.
            if (Value == null || _Device == null)
            {
                _Log.Error("BindableSpecialUnitDataItem :: GetFormatedText : Value is Null. ");
                return;
            }

            // Only raw values 253 and 255 use the special unit path; every other value uses the
            // standard enumeration text.
            if (Value.ToString() == "253" || Value.ToString() == "255")
            {
                VariableDefinition varDef = _Device.GetVariableDefinition(Name);
                if (varDef == null || string.IsNullOrEmpty(varDef.SpecialUnit))
                {
                    // when special unit is not found.
                    base.GetFormatedText();
                    return;
                }
                IVariable tempVariable;
                // SpecialUnit names another device variable whose value is the label text.
                tempVariable = _Device.GetOrCreateVariable(varDef.SpecialUnit);
                if (tempVariable == null)
                {
                    // when special var is not found.
                    base.GetFormatedText();
                    return;
                }

                // A cached value is used immediately, so a device read happens only when the value
                // is still unknown.
                if (tempVariable.Value != null)
                {
                    // when value is ready. then show it.
                    _Text = tempVariable.Value.ToString();
                    return;
                }
                else
                {
                    // read it from device.
                    SOLRELIO.Data.ItemCollection enumItems = new SOLRELIO.Data.ItemCollection();
                    enumItems.Add(new SOLRELIO.Data.Item(varDef.SpecialUnit));

                    // _Device was already checked at the top of the method, so this branch does
                    // not run with the code as it stands.
                    if (_Device == null)
                    {
                        base.GetFormatedText();
                        return;
                    }
                    // The read is asynchronous. GetFormatedText returns with Text unchanged, and
                    // _Text is set later without a property change notification raised here.
                    _Device.ReadAsync(new SOLRELIO.Common.OperationContext { Priority = Core.Priorities.High }, enumItems, (SOLRELIO.Client.ReadResponse response) =>
                        {
                            if (response != null && response.ResultCollection != null && response.ResultCollection.Contains(varDef.SpecialUnit) && response.ResultCollection[varDef.SpecialUnit].Value != null)
                            {
                                _Text = response.ResultCollection[varDef.SpecialUnit].Value.ToString();
                                _Log.Debug(string.Format("Read Special unit from device. Special Unit for {0} is : {1}", varDef.SpecialUnit, _Text));
                            }
                        });
                }
            }
            else
            {
                base.GetFormatedText();
                return;
            }
        }
    }
}
