namespace SOLRELIO.Formatters
{
    #region NameSpaces 
    using System;
    using SOLRELIO.Device;
    using SOLRELIO.Common;
    using SOLRELIO.Delegates;
    using Util;
    #endregion

    /// <summary>
    ///  implements a methods and members to format the integer value as per the formatter definition format string.
    /// </summary>
    public class IntFormatter : FormatterBase
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="definition">Formatter definition</param>
        /// <param name="logger">Logger</param>
        public IntFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
        {

        }
        #endregion

        #region FormatterBase Members
        /// <summary>
        /// Initialize the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }
        
        /// <summary>
        /// Format the value as per the format string defined in the Formatter definition.
        /// </summary>
        /// <param name="value">Value of any generic data type.expected to be int data type</param>
        /// <param name="formatString">Format string</param>
        /// <returns>Formatted value</returns>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;

            //This check is to return an empty string, when value is null
            if (value == null)
            {
                _Log.Error("IntFormatter::Format: Failed to format.value is Null", Util.LogType.Application);
                return formattedValue;
            }

            formattedValue = value.ToString();

            if (string.IsNullOrEmpty(formatString))
            {
                // With no format string the value's default text is returned whatever its type; it
                // is not parsed.
                formattedValue = string.Format("{0}", value);
                _Log.Debug("IntFormatter::Format: Failed to format.FormatString is Empty, Returning a String without Formatting", Util.LogType.Application);
                return formattedValue;
            }

            int outnumber = -1;
            // Parsing goes through the text, so boxed longs or shorts within Int32 range work,
            // while "12.0" or 3000000000 fail and come back unchanged.
            if (!int.TryParse(value.ToString(), out outnumber))
            {
                _Log.Error(string.Format("IntFormatter::Format: Failed to format. Value {0} is not able to convert to integer type", value.ToString()), LogType.Application);
                return value.ToString();
            }
            // The configured format applies to the parsed int, e.g. 42 with "D5" gives "00042".
            formattedValue = string.Format("{0:" + formatString.ToString() + "}", outnumber);

            return formattedValue;
        }
        #endregion
    }
}
