using System;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Delegates;
using SOLRELIO.Util;

namespace SOLRELIO.Formatters
{
    /// <summary>
    ///  Implements a methods and properties to format a generic object based on the formatter definition.
    /// </summary>
    public class GenericFormatter : FormatterBase
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public GenericFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger) : base(device, definition, logger)
        {
        }
        #endregion

        #region FormatterBase members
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
        /// <param name="value">Value of any data type.</param>
        /// <param name="formatString">Format string (not used)</param>
        /// <returns>Formatted value</returns>
        public override string Format(Object value, string formatString)
        {
            string formattedValue = string.Empty;

            //This check is to return an empty string, when value is null
            if (value == null)
            {
                // A null value gives an empty string and an error entry. Any other value, of any
                // type, is passed through its own ToString.
                _Log.Error("GenericFormatter::Format: Failed to format.value is Null", LogType.Application);
                return formattedValue;
            }

            // The format string is ignored, so numbers appear in the current culture's default
            // form.
            formattedValue = value.ToString();

            return formattedValue;
        }
        #endregion
    }
}
