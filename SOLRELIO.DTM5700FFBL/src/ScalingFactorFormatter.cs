/*
 * Formats a value by multiplying it by 100, so "0.25" shows as "25"; it needs no setup, so
 * InitializeFormatter reports ready at once. A null value gives an empty string, and empty or
 * non-numeric text is returned unchanged.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Formatters;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700FFBL
{
    public class ScalingFactorFormatter : FormatterBase
    {
        public ScalingFactorFormatter(IDeviceBase device, FormatterDefinition definition, ILogger logger)
            : base(device, definition, logger)
        {

        }

        public override void InitializeFormatter()
        {
            _IsInitialized = true;
            OnFormatterInitialized();
        }

        public override string Format(object value, string formatString)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return value == null ? string.Empty : value.ToString();
            }

            Double newValue = 0d;
            // Double.TryParse and ToString use the current culture, so the decimal separator
            // follows the user's settings.
            bool isSuccess = Double.TryParse(value.ToString(), out newValue);
            if (isSuccess)
            {
                newValue = newValue * 100;
                return newValue.ToString();
            }
            
            return value.ToString();
        }

    }
}
