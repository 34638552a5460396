/*
 * Formats a numeric value with a number of decimal places taken from another device variable, the
 * dynamic precision variable. InitializeFormatter searches the device configuration's
 * variableSection for the first VariableDefinition whose Formatter equals this formatter's
 * definition name. It takes that definition's DynamicPrecision item name, subscribes to the
 * variable's ValueChanged on client devices, and reads its current value asynchronously into
 * _PrecisionVariableValue. Format refreshes that value from the variable when it can, maps it to a
 * pattern such as "0.00", and formats through SOLRELIOUtility.FormatFloat. The three opening
 * guards of InitializeFormatter return without marking the formatter initialized; every later
 * failure path still sets _IsInitialized and raises OnFormatterInitialized.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Formatters;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    public class DynamicPrecisionFormatter : FormatterBase
    {
        /// <summary>
        /// Device variable named by DynamicPrecision; it is set only on client devices.
        /// </summary>
        IVariable _PrecisionVariable = null;
        /// <summary>
        /// -1 means no precision is known, and while it stays -1, Format returns the value's plain
        /// ToString text.
        /// </summary>
        int _PrecisionVariableValue = - 1;
        /// <summary>
        /// Name of the configuration section searched for the variable definition that names this
        /// formatter.
        /// </summary>
        public String _VariableSection = "variableSection";
        public DynamicPrecisionFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
         : base(device, definition, logger)
        {
        }
        public override void InitializeFormatter()
        {
            if (_Device == null || _Device.FDADeviceConfiguration == null)
            {
                _Log.Error("PrecisionFormatter::Initialize: Failed to initialize Precsion Formatter. Device or FDA Configuration object is Null", LogType.FileOnly);
                return;
            }
            ItemCollection itemCollection = new ItemCollection();
            Section section = _Device.FDADeviceConfiguration.GetSection(_VariableSection);
            if (section == null || section.Children == null || section.Children.Count <= 0)
            {
                _Log.Error("FDADeviceConfiguration :: GetPrecisionVariables : Variable Section is null", LogType.FileOnly);
                return;
            }
            if (_Definition == null || string.IsNullOrEmpty(_Definition.Name))
            {
                _Log.Error("FDADeviceConfiguration :: GetPrecisionVariables: Definition is null", LogType.FileOnly);
                return;
            }
            // Matches on Formatter equal to _Definition.Name. Entries that are null, are not a
            // VariableDefinition, or have no Formatter are skipped, and the first match wins.
            var variableDefinition = section.Children.Where(V => V != null && V is Common.VariableDefinition && (V as Common.VariableDefinition).Formatter != null ? (V as Common.VariableDefinition).Formatter.Equals(_Definition.Name) : false).FirstOrDefault();
            if (variableDefinition == null)
            {
                _Log.Error(string.Format("FDADeviceConfiguration::GetPrecisionVariables:Unable to get the variable definition for the formatter Item {0} ", _Definition.Name), LogType.FileOnly);
                _IsInitialized = true;
                OnFormatterInitialized();
                return;
            }
            var variableDefintion = variableDefinition as Common.VariableDefinition;
            if (variableDefintion == null)
            {
                _Log.Error("PrecisionFormatter::InitializeFormatter:Failed to initialize the formatter, ConfigurationElement is not a VariableDefintion", LogType.FileOnly);
                _IsInitialized = true;
                OnFormatterInitialized();
                return;
            }
            var precisionVariable = variableDefintion.DynamicPrecision;
            // A definition without DynamicPrecision leaves _PrecisionVariableValue at -1, so
            // Format later returns values unformatted.
            if (string.IsNullOrEmpty(precisionVariable))
            {
                _IsInitialized = true;
                OnFormatterInitialized();
                return;
            }
            // On non-client devices no variable is tracked, so precision comes solely from the
            // initial read below and never updates.
            if (_Device is IClientDevice)
            {
                _PrecisionVariable = (_Device as IClientDevice).GetOrCreateVariable(precisionVariable);
                if (_PrecisionVariable == null)
                {
                    _Log.Error(string.Format("PrecisionFormatter::InitializeFormatter:Unable to get Variable item for precisionVariable {0}", precisionVariable), LogType.FileOnly);
                    _IsInitialized = true;
                    OnFormatterInitialized();
                    return;
                }
                _PrecisionVariable.ValueChanged += Variable_ValueChanged;
            }
            itemCollection.Add(new Item(precisionVariable));
            // Low-priority read in the device's current operation mode; initialization completes
            // in this callback, not when InitializeFormatter returns.
            _Device.ReadAsync(new OperationContext() { Priority = Priorities.Low, OperationMode = _Device.OperationMode }, itemCollection, (readResponse) =>
            {
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("PrecisionFormatter::InitializeFormatter:Failed to initialize the formatter, readResponse or resultCollection is null", LogType.FileOnly);
                    _IsInitialized = true;
                    OnFormatterInitialized();
                    return;
                }
                if (!readResponse.ResultCollection.Contains(precisionVariable) || readResponse.ResultCollection[precisionVariable].Value == null)
                {
                    _Log.Error(string.Format("PrecisionFormatter::InitializeFormatter:Failed to initialize the formatter, response collection doesn't have the precisionVariable {0}", precisionVariable), LogType.FileOnly);
                    _IsInitialized = true;
                    OnFormatterInitialized();
                    return;
                }
                // On a failed parse, TryParse writes 0 into _PrecisionVariableValue, so later
                // Format calls use the "0" pattern rather than the -1 fallback.
                if (!Int32.TryParse(readResponse.ResultCollection[precisionVariable].Value.ToString(), out _PrecisionVariableValue))
                {
                    _Log.Error("PrecisionFormatter::InitializeFormatter: Precision Value is not able to convert to integer type", LogType.FileOnly);
                    _IsInitialized = true;
                    OnFormatterInitialized();
                    return;
                }
                _IsInitialized = true;
                OnFormatterInitialized();
            });
        }
        /// <summary>
        /// Keeps the cached precision in step with device updates; a null value is logged and
        /// ignored.
        /// </summary>
        private void Variable_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args == null || args.Value == null)
            {
                _Log.Error("PrecisionFormatter::Variable_ValueChanged:EventArgs or Value is null", LogType.FileOnly);
                return;
            }
            // A failed parse here also sets the cached value to 0, through the out argument.
            bool success = Int32.TryParse(args.Value.ToString(), out _PrecisionVariableValue);
            if (!success)
            {
                _Log.Error("PrecisionFormatter::InitializeFormatter: Precision Value is not able to convert to integer type", LogType.FileOnly);
                return;
            }
        }
        /// <summary>
        /// The second argument is used only to skip formatting when it is empty and in log text;
        /// the number of decimals comes from _PrecisionVariableValue.
        /// </summary>
        public override string Format(object value, string precisionVariable)
        {
            string result = string.Empty;
            if (value == null)
            {
                _Log.Error(string.Format("PrecisionFormatter::Format:Failed to format dynamic precision variable. PrecisionVariable {0} value is Null", precisionVariable), LogType.FileOnly);
                return result;
            }
            // From here the guard returns hand back value.ToString() unchanged. The one exception
            // is when FormatFloat yields an empty result, which is then returned.
            result = value.ToString();
            if (string.IsNullOrEmpty(precisionVariable))
            {
                _Log.Debug(string.Format("PrecisionFormatter::Format: Failed to format dynamic precision variable. PrecisionVariable {0} is Null or Empty", precisionVariable), LogType.FileOnly);
                return result;
            }
            if (_Device == null)
            {
                _Log.Error(string.Format("PrecisionFormatter::Format: Failed to format dynamic precision variable. Device object for variable {0} is Null", precisionVariable), LogType.FileOnly);
                return result;
            }
            // On client devices, reading the live variable value on every call overrides the
            // cached one; if that value can't be parsed, the call returns the raw text.
            if (_Device is IClientDevice && _PrecisionVariable != null && _PrecisionVariable.Value != null)
            {
                if (!Int32.TryParse(_PrecisionVariable.Value.ToString(), out _PrecisionVariableValue))
                {
                    _Log.Error(string.Format("PrecisionFormatter::Format: Failed to format. Value {0} is not able to convert to integer type", _PrecisionVariable.Value.ToString()), LogType.FileOnly);
                    return result;
                }
            }
            if (_PrecisionVariableValue == -1)
            {
                _Log.Error(string.Format("PrecisionFormatter::Format: Value is -1"), LogType.FileOnly);
                return result;
            }
            string formatString = GetPrecision(_PrecisionVariableValue);
            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Error(string.Format("PrecisionFormatter::Format: Failed to to format dynamic precision variable. Format string for variable is Null or Empty"), LogType.FileOnly);
                return result;
            }
            result = SOLRELIOUtility.FormatFloat(value, formatString, _Log);
            if (string.IsNullOrEmpty(result))
            {
                _Log.Error(string.Format("PrecisionFormatter::Format: Failed to to format dynamic precision variable. Unable to format dynamic precision value for variable {0}", _PrecisionVariable != null ? _PrecisionVariable.Name : precisionVariable), LogType.FileOnly);
                return result;
            }
            return result;
        }
        /// <summary>
        /// Maps 0 to 4 to that many decimals, and any other value except -1, including negatives
        /// and values above 4, to five decimals. Example: 3 gives "0.000", while 7 or -2 gives
        /// "0.00000".
        /// </summary>
        private string GetPrecision(int precisionValue)
        {
            if (precisionValue == -1)
            {
                _Log.Error("PrecisionFormatter::GetPrecision: Dynamic Precision value is not valid", LogType.FileOnly);
                return string.Empty;
            }
            string formatString = "0.00000";
            if (precisionValue == 0)
            {
                formatString = "0";
            }
            else if (precisionValue == 1)
            {
                formatString = "0.0";
            }
            else if (precisionValue == 2)
            {
                formatString = "0.00";
            }
            else if (precisionValue == 3)
            {
                formatString = "0.000";
            }
            else if (precisionValue == 4)
            {
                formatString = "0.0000";
            }
            else
            {
                formatString = "0.00000";
            }
            return formatString;
        }
    }
}
