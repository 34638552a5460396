using System;
using System.Linq;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.Common;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// Implements methods and members to format the double value as per the formatter definition format string.
    /// </summary>
    public class FloatFormatter : FormatterBase
    {
        #region Constructor
        /// <summary>
        /// Constructor FloatFormatter Formatters class
        /// </summary>
        /// <param name="device">Device instance</param>
        /// <param name="definition">Formatter definition</param>
        /// <param name="logger">Logger instance</param>
        public FloatFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger) :base(device, definition, logger)
        {
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Initialize the formatter.
        /// </summary>
        public override void InitializeFormatter()
        {
            // The flag is set before the notification is raised, so a handler reacting to it
            // already finds this formatter initialized.
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        /// <summary>
        /// Format the value as per the format string defined in the Formatter definition.
        /// </summary>
        /// <param name="value">Double Value</param>
        /// <param name="formatString">Format string</param>
        /// <returns>Formatted value</returns>
        public override string Format(object value, string formatString)
        {
            string formattedValue = string.Empty;
            Int32 count = 0;
            double outDouble = 0;

            //This check is to return an empty string, when value is null or empty
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                // A null value, or one whose text is empty, yields an empty string rather than an
                // exception.
                _Log.Error("FloatFormatter::Format: Failed to format.value is Null", Util.LogType.Application);
                return formattedValue;
            }

            double floatValue;
            if (!double.TryParse(value.ToString(), out floatValue))
            {
                _Log.Error("FloatFormatter::Format: Failed to format.Unable to convert object value to double",
                    LogType.Application);
                // Text that does not parse as a double in the current culture is returned
                // unchanged, so the caller still sees the raw reading.
                return value.ToString();
            }

            // The round-trip format gives text that parses back to the same double. The digit
            // counts below come from the default text, not from this one.
            formattedValue = floatValue.ToString("R");

            //This check is to return the value as it is, when the formatted value is empty
            if (string.IsNullOrEmpty(formattedValue))
            {
                _Log.Debug("FloatFormatter::Format: Failed to format. Formatted Value is empty, Returning a String without Formatting",Util.LogType.Application);
                return formattedValue;
            }

            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Debug("FloatFormatter::Format: Failed to format. FormatString is Empty, Returning a String without Formatting", Util.LogType.Application);
                // With no format string the round-trip text is returned, e.g. 1.5 gives "1.5".
                return formattedValue;
            }

            //This check is to return the value as it is, when the value cannot be converted to double
            if (!double.TryParse(formattedValue, out outDouble))
            {
                _Log.Error(string.Format("FloatFormatter::Format: Failed to format. Value {0} is not able to convert to double type", formattedValue), LogType.Application);
                return formattedValue;
            }
                // The split is on '.' only, and count is the number of characters before it,
                // including a minus sign: -123.45 gives "-123", so count is 4. In a culture whose
                // decimal separator is not '.', there is one part and count covers the whole text.
                string[] splitValue = outDouble.ToString().Split(new Char[] { '.' });
                count =int.Parse(splitValue[0].Count().ToString());
                // The bounds are float literals widened to double, so they are close to, but not
                // exactly, 0.00001 and 0.00009.
                bool IsMilliSecond = (outDouble >= 0.00001f && outDouble <= 0.00009f) ? true : false;
                // The default text switches to exponent form for very small or very large values,
                // e.g. 4.2E-05.
                if (outDouble.ToString().ToLower().Contains("e"))
                {
                    if (IsMilliSecond)
                    {
                        // Values in the small band are rounded to 5 decimals and given the
                        // configured format, e.g. 4.2E-05 with "0.00000" gives "0.00004".
                        formattedValue = string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(outDouble), 5));

                    }
                    else
                    {
                      // Other exponent values get six significant digits in scientific form, e.g.
                      // 1.5E+20 gives "1.50000e+020".
                      formattedValue = outDouble.ToString("e5");
                    }
                }
                else if(!outDouble.ToString().ToLower().Contains("e") && count>11 && count<16)
                {
                    // An integer part of 12 to 15 characters also goes to scientific form, e.g.
                    // 123456789012.5 gives "1.23457e+011".
                    formattedValue = outDouble.ToString("e5");
                }

               
                else
                {
                   // Rounding to as many decimals as the default text shows, at most 15, or 5 when
                   // it has none, leaves the value as it is or nearly so; the format string then
                   // decides the display, e.g. 12.5 with "0.00" gives "12.50".
                   int realPrecisionLength = splitValue.Count() > 1 ? Math.Min(splitValue[1].Length, 15) : 5;
                   formattedValue = string.Format("{0:" + formatString.ToString() + "}", Math.Round(Convert.ToDouble(outDouble), realPrecisionLength));
                }
                return formattedValue;
        }
          
        /// <summary>
        /// Formats the value after truncating it to the precision given by the format string.
        /// </summary>
        /// <param name="value">Value to format</param>
        /// <param name="formatString">Format string in the type of "#.##"</param>
        /// <returns>Formatted value</returns>
        private string Format(double  value, string formatString)
        {
            // Truncates rather than rounds before formatting, so the format cannot round the last
            // digit up: 1.239 with "#.##" gives "1.23".
            string formattedValue = value.ToString();

            //This check is to return the value as it is, when FormatString is empty
            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Error("FloatFormatter::Format: Failed to format. FormatString is Empty, Returning a String without Formatting", LogType.Application);
                return formattedValue;
            }

            int precision = GetPrecision(formatString);
            if (precision == -1)
            {
                _Log.Error("FloatFormatter::Format: Failed to get Precision. Precision value is not valid", LogType.Application);
                return formattedValue;
            }

            double truncatedValue = Truncate(value, precision);
            if (truncatedValue < 0)
            {
                _Log.Error("FloatFormatter::Format: Failed to truncate value and precision. Truncated Value is not valid", LogType.Application);
                return formattedValue;
            }

            // Format string will only be applied on variable type of double and float for eg: 123.00 for 2 precision
            formattedValue = string.Format("{0:" + formatString + "}", truncatedValue);

            //This check is to return the value as it is, when the formatted value is empty
            if (string.IsNullOrEmpty(formattedValue))
            {
                _Log.Error("FloatFormatter::Format: Failed to format.Returning a String without Formatting", LogType.Application);
                return formattedValue;
            }

            return formattedValue;
        }

        /// <summary>
        /// This method is used to get the precision from the formatString in the properties
        /// which is in the format "#.##", here each # represents numeric value before(-ve as any value ) and after the decimal point respectively
        /// </summary>
        /// <param name="formatString">format string from the properties in the type of "#.##"</param>
        /// <returns>Precision, 0 if formatString is null or empty or doesnot contain '.'</returns>
        private int GetPrecision(string formatString)
        {
            int precision = 0;

            //This check is to return zero, when FormatString is empty
            if (string.IsNullOrEmpty(formatString))
            {
                _Log.Debug(string.Format("FloatFormatter::GetPrecision: Failed to get Precision for {0}, Format String is null or Empty", formatString), LogType.Application);
                return precision;
            }

            // Check if the string doesn't contain '.', as this formatter is expected to change the precision/truncate the values
            if (!formatString.Contains('.'))
            {
                _Log.Error(string.Format("FloatFormatter::GetPrecision: Failed to get Precision for {0}, Returning Zero", formatString), LogType.Application);
                return precision;
            }

            // Trimming after the '.' check keeps leading or trailing spaces out of the count, e.g.
            // "#.## " still gives 2.
            formatString = formatString.Trim();
            //eg: string is "#.##"..get the count of # after the decimal point as its the precision
            int pos_decimalPoint = formatString.IndexOf('.');

            //eg: string is "#.##", now we have ##
            formatString = formatString.Substring(pos_decimalPoint + 1, formatString.Length - (pos_decimalPoint + 1));

            //get the length of #, which is precision/no.of floats/doubles
            precision = formatString.Length;

            // Every character after the first '.' counts toward precision, not only '#', e.g.
            // "0.00%" gives 3.
            return precision;
        }

        /// <summary>
        /// This method does the truncation for the value based on the precision given.
        /// If the value is negative or the precision is -1, zero is returned
        /// </summary>
        /// <param name="value">Value to truncate</param>
        /// <param name="precision">Value till which the Truncation has to be done</param>
        /// <returns>truncated value</returns>
        private double Truncate(double value, int precision)
        {
            // Negative values and a precision of -1 both give 0.
            if (value < 0 || precision == -1)
            {
                _Log.Error("FloatFormatter::Format: Failed to truncate value and precision. truncated Value and precision is not valid", LogType.Application);
                return 0;
            }

            //Truncate to given precision
            double truncValue = value;
            double pow = Math.Pow(10, precision);
            // Example: 3.14159 at precision 2 becomes 314.159, truncated to 314, then 3.14. Binary
            // rounding can lose a digit: 0.29 * 100 is 28.999999999999996, so the result is 0.28.
            truncValue = Math.Truncate(value * pow) / pow;
            return truncValue;
        }


        #endregion
    }
}
