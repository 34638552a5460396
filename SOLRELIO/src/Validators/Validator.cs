using System;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Validators
{
    /// <summary>Decides whether a value the user entered may be written to the device.</summary>
    public abstract class Validator
    {
        protected IClientDevice _Device;
        protected ILogger _Log;
        protected bool _IsInitialized;

        protected Validator(IClientDevice device, ILogger logger)
        {
            _Device = device;
            _Log = logger;
        }

        /// <summary>The definition from the device configuration that this validator checks against.</summary>
        public abstract ValidatorDefinition Definition { set; }

        public bool IsInitialized { get { return _IsInitialized; } }

        /// <summary>Raised once the validator is ready, with whether it could be made ready.</summary>
        public event Action<bool> ValidatorInitialized;

        public abstract void InitializeValidator();

        public abstract bool isValid(object value);

        protected void OnValidatorInitialized(bool success)
        {
            Action<bool> handler = ValidatorInitialized;
            if (handler != null)
            {
                handler(success);
            }
        }
    }
}
