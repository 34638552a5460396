/*
 * Turns one alert link definition into read-only name, target widget link and display label. The
 * label is stored as a key and resolved through the device's resource provider each time it is
 * read. A null definition leaves all three as empty strings.
 */
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    public class AlertLink : SOLRELIOBase
    {
        private string _Name = string.Empty;
        private string _WidgetLink = string.Empty;
        private string _Label = string.Empty;
        private IClientDevice _Device;

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        public string Label
        {
            get
            {
                // Needs the device, so reading this after Dispose has cleared _Device fails.
                return _Device.ResourceProvider.GetString(_Label);
            }
        }

        public string WidgetLink
        {
            get
            {
                return _WidgetLink;
            }
        }

        public AlertLink(AlertLinkDefinition alertLinkDefinition, IClientDevice device, ILogger log)
            : base(log)
        {
            _Device = device;
            if (alertLinkDefinition != null)
            {
                _Name = alertLinkDefinition.Name;
                _WidgetLink = alertLinkDefinition.WidgetLink;
                _Label = alertLinkDefinition.Label;
            }
         }
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Only the reference is dropped; the device itself is not disposed here.
                if (_Device != null)
                {
                    _Device = null;
                }

            }
            base.Dispose(disposable);
        }
    }
}
