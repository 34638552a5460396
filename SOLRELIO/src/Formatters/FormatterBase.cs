using System;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Formatters
{
    /// <summary>
    /// A formatter as the device configuration names it: the formatter class and its format string.
    /// </summary>
    [Serializable]
    public class FormatterDefinition : ConfigurationElement
    {
        /// <summary>Name of the FormatterBase class that formats with this definition.</summary>
        [ConfigXMLField("type")]
        public string Type { get; set; }

        [ConfigXMLField("formatString")]
        public string FormatString { get; set; }
    }

    /// <summary>
    /// Turns a device value into display text.
    /// </summary>
    public abstract class FormatterBase
    {
        protected IDeviceBase _Device;
        protected FormatterDefinition _Definition;
        protected ILogger _Log;
        protected bool _IsInitialized;

        protected FormatterBase(IDeviceBase device, FormatterDefinition definition, ILogger logger)
        {
            _Device = device;
            _Definition = definition;
            _Log = logger;
        }

        public FormatterDefinition Definition { get { return _Definition; } }
        public bool IsInitialized { get { return _IsInitialized; } }

        /// <summary>Raised once the formatter is ready to format.</summary>
        public event EventHandler FormatterInitialized;

        public abstract void InitializeFormatter();

        public abstract string Format(object value, string formatString);

        protected void OnFormatterInitialized()
        {
            EventHandler handler = FormatterInitialized;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
