namespace SOLRELIO.Formatters
{
    #region NameSpaces 
    using System;
    using SOLRELIO.Device;
    using SOLRELIO.Common;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    #endregion

    /// <summary>
    /// implements a methods and members to format the String value as per the formatter definition format string.
    /// </summary>
    public class StringFormatter : FormatterBase
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="definition">Formatter definition</param>
        /// <param name="logger">Logger</param>
        public StringFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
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
        /// <param name="value">Value of generic data type.expected to be string type.</param>
        /// <param name="formatString">Format string.</param>
        /// <returns>Formatted value.</returns>
        public override string Format(object value, string formatString)
        {
            if (value == null)
            {
                _Log.Error("StringFormatter::Format: Failed to format.value is Null", Util.LogType.Application);
                // Null gives an empty string with an error entry.
                return string.Empty;
            }

            // Any other value is returned as its own ToString. The format string is ignored, so a
            // number arrives here as its default current-culture text.
            return value.ToString();
        }
        #endregion
    }
}
