/*
 * Checks whether a value can be read as a date and time. Null input and text that
 * DateTime.TryParse rejects are logged as errors and give false; any other value gives true.
 */
using System;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Validators;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class DateTimeValidator : Validator
    {
        private RangeValidatorDefinition _DateTimeValidator;

        public override SOLRELIO.Common.ValidatorDefinition Definition
        {
            set { _DateTimeValidator = value as RangeValidatorDefinition; }
        }

        public DateTimeValidator(SOLRELIO.Device.IClientDevice device, SOLRELIO.Util.ILogger logger)
            : base(device, logger)
        {

        }

        public override void InitializeValidator()
        {
            _IsInitialized = true;
            // Initialization has no setup work, so the validator marks itself ready and reports
            // success at once.
            OnValidatorInitialized(true);
        }

        public override bool isValid(object value)
        {
            bool isValid = false;

            // Null is rejected here, before ToString is called on it below.
            if (value == null)
            {
                _Log.Error("StringFormatValidator::isValid: Failed to validate. value is Null", LogType.ConsoleFile);

                return isValid;
            }

            DateTime dtValue ;
            // TryParse reads the value's ToString text using current culture settings, and the
            // parsed DateTime is then discarded.
            if (!DateTime.TryParse(value.ToString(),out dtValue))
            {
                _Log.Error(string.Format("StringFormatValidator::isValid: Failed to validate. Value {0} is not able to convert to float type", value.ToString()), LogType.ConsoleFile);

                isValid = false;
            }
            else
            {
                isValid = true;
            }

            return isValid;
        }
    }
}
