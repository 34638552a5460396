/*
 * Chooses the display text for a unit enumeration value. When the value is 253 or 255, it follows
 * a chain of device variable definitions to a text variable that supplies the unit string; any
 * other value uses the inherited enumeration formatting. The chain goes from this item's
 * definition, through its SpecialUnit, to an enumerated source variable, whose current value is
 * mapped to an enumeration item. Certain listed unit and source names are resolved by code groups
 * to one of three fixed text variables, and every other case follows the matched item's Unit and
 * then that unit's SpecialUnit. A missing link anywhere falls back to base.GetFormatedText, and no
 * device read is requested, so values the device object does not yet hold give the fallback text.
 */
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
    public class BindableSpecialPVSourceUnitDataItem : EnumDataItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BindableSpecialPVSourceUnitDataItem" /> class.
        /// </summary>
        /// <param name="dataItemDefinition">The data item related to the pv unit.</param>
        /// <param name="device">The device.</param>
        /// <param name="stringProvider">The string provider.</param>
        /// <param name="logger">The logger.</param>
        public BindableSpecialPVSourceUnitDataItem(VariableDefinition dataItemDefinition, IClientDevice device, IResourceProvider stringProvider, ILogger logger)
            : base(dataItemDefinition, device, stringProvider, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Gets the formated text.
        /// </summary>
        public override void GetFormatedText()
        {
            // With no value or no device, the method returns without calling the base, so _Text
            // keeps whatever it held before.
            if (Value == null || _Device == null)
            {
                _Log.Error("BindableSpecialPVSourceUnitDataItem :: GetFormatedText : Value is Null. ");
                return;
            }

            // Only these two raw values take the special-unit path; every other value goes to the
            // final else branch and gets the ordinary enumeration text.
            if (Value.ToString() == "253" || Value.ToString() == "255")
            {
                // The definition is looked up again on the device by this item's Name, and its
                // SpecialUnit names the source variable used for the rest of the chain.
                VariableDefinition dtmVarDef = _Device.GetVariableDefinition(Name);
                if (dtmVarDef == null)
                {
                    base.GetFormatedText();
                    return;
                }
                if (string.IsNullOrEmpty(dtmVarDef.SpecialUnit))
                {
                    // when special unit is not found.
                    base.GetFormatedText();
                    return;
                }
                // The definition named by SpecialUnit must be an enumeration; the checks below
                // require an EnumVariableDefinition with a non-empty Enum name before that
                // enumeration is fetched.
                VariableDefinition sourceVarDef = _Device.GetVariableDefinition(dtmVarDef.SpecialUnit); //TOTn_SRC
                if (sourceVarDef == null)
                {
                    base.GetFormatedText();
                    return;
                }

                if (!(sourceVarDef is SOLRELIO.Common.EnumVariableDefinition))
                {
                    base.GetFormatedText();
                    return;
                }

                // The cast runs only after the type test above, so it cannot fail; the Enum name
                // is the key passed to GetEnumeration to get the item list.
                if (string.IsNullOrEmpty(((SOLRELIO.Common.EnumVariableDefinition)sourceVarDef).Enum))
                {
                    base.GetFormatedText();
                    return;
                }

                EnumItemDefinition enumItemDefinition = null;
                EnumerationDefinition enumDefinition = _Device.GetEnumeration(((SOLRELIO.Common.EnumVariableDefinition)sourceVarDef).Enum);
                if (enumDefinition == null)
                {
                    base.GetFormatedText();
                    return;
                }
                IVariable tempVariable;
                // The source's current value comes from the device-side variable object, and a
                // null Value ends in the fallback text, since no read is started here.
                tempVariable = _Device.GetOrCreateVariable(dtmVarDef.SpecialUnit);

                if (tempVariable == null || tempVariable.Value == null)
                {
                    // when special var is not found.
                    _Log.Debug(string.Format("BindableSpecialPVSourceUnitDataItem:: GetFormatedText: Value is null for {0}", dtmVarDef.SpecialUnit));
                    base.GetFormatedText();
                    return;
                }

                // The source value is matched through its string form, and no matching item means
                // the fallback text.
                enumItemDefinition = enumDefinition.GetItemMatchingValue(tempVariable.Value.ToString()); //TOTn_SRC_UNIT
                if (enumItemDefinition == null)
                {
                    base.GetFormatedText();
                    return;
                }

                // For these unit variable names, the source variable's value code picks one of
                // three fixed text variables directly; a code outside the three groups skips this
                // block and continues to the source-name check below instead of falling back.
                if (dtmVarDef.Name == "CFG_TOT1_UNIT" || dtmVarDef.Name == "CFG_TOT2_UNIT" || dtmVarDef.Name == "CFG_TOT3_UNIT" || dtmVarDef.Name == "CFG_TOT4_UNIT" || dtmVarDef.Name == "CFG_TOT5_UNIT" || dtmVarDef.Name == "CFG_TOT6_UNIT" || dtmVarDef.Name == "CFG_TOT7_UNIT" || dtmVarDef.Name == "CFG_INV1_UNIT" || dtmVarDef.Name == "CFG_INV2_UNIT" || dtmVarDef.Name == "CFG_INV3_UNIT" || dtmVarDef.Name == "CFG_INV4_UNIT" || dtmVarDef.Name == "CFG_INV5_UNIT" || dtmVarDef.Name == "CFG_INV6_UNIT" || dtmVarDef.Name == "CFG_INV7_UNIT" || dtmVarDef.Name == "CONTRACT_TOT1_UNITS" || dtmVarDef.Name == "CONTRACT_TOT2_UNITS" || dtmVarDef.Name == "CONTRACT_TOT3_UNITS" || dtmVarDef.Name == "CONTRACT_TOT4_UNITS")
                {
                    // Each code group maps to one text variable: 0, 26 and 210 to
                    // MFLOW_TOTINV_SPL_UNIT_STR, the nine codes of the next branch to
                    // VFLOW_TOTINV_SPL_UNIT_STR, and 62 to GSV_TOTINV_SPL_UNIT_STR; if the chosen
                    // text variable has no value, the base text is used and no other route is
                    // tried.
                    if (tempVariable.Value.ToString() == "0" || tempVariable.Value.ToString() == "26" || tempVariable.Value.ToString() == "210")
                    {

                        IVariable tempVar1 = _Device.GetOrCreateVariable("MFLOW_TOTINV_SPL_UNIT_STR");
                        if (tempVar1 != null && tempVar1.Value != null)
                        {
                            // when value is ready. then show it.
                            _Text = tempVar1.Value.ToString();
                            return;
                        }
                        else
                        {
                            base.GetFormatedText();
                            return;
                        }
                    }
                    else if (tempVariable.Value.ToString() == "5" || tempVariable.Value.ToString() == "212" || tempVariable.Value.ToString() == "16" || tempVariable.Value.ToString() == "23" || tempVariable.Value.ToString() == "29" || tempVariable.Value.ToString() == "73" || tempVariable.Value.ToString() == "75" || tempVariable.Value.ToString() == "78" || tempVariable.Value.ToString() == "81")
                    {
                        IVariable tempVar2 = _Device.GetOrCreateVariable("VFLOW_TOTINV_SPL_UNIT_STR");
                        if (tempVar2 != null && tempVar2.Value != null)
                        {
                            // when value is ready. then show it.
                            _Text = tempVar2.Value.ToString();
                            return;
                        }
                        else
                        {
                            base.GetFormatedText();
                            return;
                        }
                    }
                    else if (tempVariable.Value.ToString() == "62")
                    {
                        IVariable tempVar3 = _Device.GetOrCreateVariable("GSV_TOTINV_SPL_UNIT_STR");
                        if (tempVar3 != null && tempVar3.Value != null)
                        {
                            // when value is ready. then show it.
                            _Text = tempVar3.Value.ToString();
                            return;
                        }
                        else
                        {
                            base.GetFormatedText();
                            return;
                        }
                    }
                }
                // When the matched enumeration item names one of these source variables, that
                // variable's own value is tested against the same three code groups; for example,
                // a value of 62 yields the value of GSV_TOTINV_SPL_UNIT_STR as the text.
                if (enumItemDefinition.Name == "CFG_TOT1_SRC" || enumItemDefinition.Name == "CFG_TOT2_SRC" || enumItemDefinition.Name == "CFG_TOT3_SRC" || enumItemDefinition.Name == "CFG_TOT4_SRC" || enumItemDefinition.Name == "CFG_TOT5_SRC" || enumItemDefinition.Name == "CFG_TOT6_SRC" || enumItemDefinition.Name == "CFG_TOT7_SRC" || enumItemDefinition.Name == "CFG_INV1_SRC" || enumItemDefinition.Name == "CFG_INV2_SRC" || enumItemDefinition.Name == "CFG_INV3_SRC" || enumItemDefinition.Name == "CFG_INV4_SRC" || enumItemDefinition.Name == "CFG_INV5_SRC" || enumItemDefinition.Name == "CFG_INV6_SRC" || enumItemDefinition.Name == "CFG_INV7_SRC")
                {
                    // A missing variable or value ends here with the fallback text; unlike an
                    // unmatched code, it does not go on to the generic lookup below.
                    IVariable var = _Device.GetOrCreateVariable(enumItemDefinition.Name);
                    if (var == null || var.Value == null)
                    {
                        base.GetFormatedText();
                        return;
                    }
                    else if (var.Value.ToString() == "0" || var.Value.ToString() == "26" || var.Value.ToString() == "210")
                    {
                        IVariable tempVar1 = _Device.GetOrCreateVariable("MFLOW_TOTINV_SPL_UNIT_STR");
                        if (tempVar1 != null && tempVar1.Value != null)
                        {
                            // when value is ready. then show it.
                            _Text = tempVar1.Value.ToString();
                            return;
                        }
                        else
                        {
                            base.GetFormatedText();
                            return;
                        }
                    }
                    else if (var.Value.ToString() == "5" || var.Value.ToString() == "212" || var.Value.ToString() == "16" || var.Value.ToString() == "23" || var.Value.ToString() == "29" || var.Value.ToString() == "73" || var.Value.ToString() == "75" || var.Value.ToString() == "78" || var.Value.ToString() == "81")
                    {
                        IVariable tempVar2 = _Device.GetOrCreateVariable("VFLOW_TOTINV_SPL_UNIT_STR");
                        if (tempVar2 != null && tempVar2.Value != null)
                        {
                            // when value is ready. then show it.
                            _Text = tempVar2.Value.ToString();
                            return;
                        }
                        else
                        {
                            base.GetFormatedText();
                            return;
                        }
                    }
                    else if (var.Value.ToString() == "62")
                    {
                        IVariable tempVar3 = _Device.GetOrCreateVariable("GSV_TOTINV_SPL_UNIT_STR");
                        if (tempVar3 != null && tempVar3.Value != null)
                        {
                            // when value is ready. then show it.
                            _Text = tempVar3.Value.ToString();
                            return;
                        }
                        else
                        {
                            base.GetFormatedText();
                            return;
                        }
                    }
                }

                // This generic route is reached when neither name list applied or no code group
                // matched. The matched item's name is a variable whose Unit names a unit variable,
                // and that unit's SpecialUnit names the variable whose value becomes the display
                // text.
                VariableDefinition dtmVarDef2 = _Device.GetVariableDefinition(enumItemDefinition.Name);
                if (dtmVarDef2 == null || string.IsNullOrEmpty(dtmVarDef2.Unit))
                {
                    base.GetFormatedText();
                    return;
                }
                // DtmVarDef2 differs from dtmVarDef2 only in letter case; it holds the definition
                // of the unit named by dtmVarDef2.Unit.
                VariableDefinition DtmVarDef2 = _Device.GetVariableDefinition(dtmVarDef2.Unit);
                if (DtmVarDef2 == null || string.IsNullOrEmpty(DtmVarDef2.SpecialUnit))
                {
                    base.GetFormatedText();
                    return;
                }

                IVariable tempVar = _Device.GetOrCreateVariable(DtmVarDef2.SpecialUnit);
                if (tempVar == null)
                {
                    // when special var is not found.
                    base.GetFormatedText();
                    return;
                }

                // A non-null value is shown as its ToString text; only a null value logs the
                // variable name and falls back.
                if (tempVar.Value != null)
                {
                    // when value is ready. then show it.
                    _Text = tempVar.Value.ToString();
                    return;
                }
                else
                {
                    _Log.Debug(string.Format("BindableSpecialPVSourceUnitDataItem:: GetFormatedText: Value is null for {0}", DtmVarDef2.SpecialUnit));
                    base.GetFormatedText();
                    return;
                }
            }
            else
            {
                // Any value other than 253 or 255 uses the inherited enumeration formatting
                // unchanged.
                base.GetFormatedText();
                return;
            }
        }
    }
}
