namespace SOLRELIO.Formatters
{
    #region NameSpaces 
    using SOLRELIO.Device;
    using SOLRELIO.Common;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    #endregion

    /// <summary>
    /// implements a methods and members to format the hexa value as per the formatter definition format string.
    /// </summary>
    public class HexaFormatter : FormatterBase
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="definition">Formatter definition</param>
        /// <param name="logger">Logger</param>
        public HexaFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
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
        /// Format the value as per the format string defined in the Formatter definition
        /// </summary>
        /// <param name="value">Generic object.value expected to be of int type</param>
        /// <param name="formatString">Format string</param>
        /// <returns>Formatted value.</returns>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;

            //This check is to return an empty string, when value is null
            if (value == null)
            {
                // Null yields an empty string, not a bare "0x".
                _Log.Error("HexaFormatter::Format: Failed to format.value is Null", Util.LogType.Application);
                return formattedValue;
            }

            // The X specifier needs an integral value: 255 gives "0xFF" and an int of -1 gives
            // "0xFFFFFFFF", while a double or a string makes string.Format throw FormatException.
            // The format string argument is not used.
            formattedValue =  string.Format("0x{0:X}", value);

            return formattedValue;

        }
        #endregion
    }
}
