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
    /// Formatter definition to format the RetryTime value by scaling the raw device value.
    /// </summary>
    public class RetryTimeFormatter : FormatterBase
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="definition">Formatter definition</param>
        /// <param name="logger">Logger</param>
        public RetryTimeFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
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
        /// <param name="value">Value expected to be of int data type</param>
        /// <param name="formatString">Format string</param>
        /// <returns>Formatted value.</returns>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;

            //This check is to return an empty string, when value is null
            if (value == null)
            {
                _Log.Error("RetryTimeFormatter::Format: Failed to format.value is Null", Util.LogType.Application);
                return formattedValue;
            }

            formattedValue = value.ToString();

            //This check is to return the value as it is when FormatString is empty
            if (string.IsNullOrEmpty(formatString))
            {
                // Without a format string the raw tick count is returned unscaled. The format
                // string's content is never applied; only its presence enables scaling.
                _Log.Debug("RetryTimeFormatter::Format: Failed to format.FormatString is Empty, Returning a String without Formatting", Util.LogType.Application);
                return formattedValue;
            }

            int outnumber = -1;
            //This check is to return the value as it is when the value cannot be converted to integer
            if (!int.TryParse(formattedValue, out outnumber))
            {
                // Non-integer text such as "1.5", or a count outside Int32, is returned unscaled.
                _Log.Error(string.Format("RetryTimeFormatter::Format: Failed to format. Value {0} is not able to convert to integer type", formattedValue), LogType.Application);
                return formattedValue;
            }
            //Raw value is in units of 1/32000, so it is scaled by 0.00003125
            formattedValue=(outnumber* 0.00003125).ToString();

            // The int is widened to double before the multiply, so it cannot overflow: 32000 ticks
            // give "1" and 16000 give "0.5", written in the current culture.
            return formattedValue;

        }
        #endregion
    }
}
