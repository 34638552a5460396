using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// One alert condition of the alert widget: a device item that reads true while the condition
    /// holds, shown with its label and, while active, its content widget.
    /// </summary>
    public class Alert : SOLRELIOBase
    {
        private readonly AlertDefinition _Definition;
        private readonly IClientDevice _Device;
        private Visibility _Visible = Visibility.Collapsed;

        public Alert(AlertDefinition alertDefinition, IClientDevice device, ILogger logger)
            : base(logger)
        {
            _Definition = alertDefinition;
            _Device = device;
            AlertLinkDefinition link = alertDefinition.Children.OfType<AlertLinkDefinition>().FirstOrDefault();
            Link = link == null ? null : new AlertLink(link, device, logger);
        }

        public string Name { get { return _Definition.Name; } }

        public string DisplayText { get { return _Device.ResourceProvider.GetString(_Definition.Label); } }

        /// <summary>The link to the widget that deals with the alert (its AlertLinkDefinition), or null.</summary>
        public AlertLink Link { get; private set; }

        public Visibility Visible
        {
            get { return _Visible; }
            set { _Visible = value; OnPropertyChanged("Visible"); }
        }

        /// <summary>The widget shown with the active alert, or null.</summary>
        public WidgetControl AlertContent { get; private set; }

        /// <summary>Creates the content widget the definition names; false when that fails.</summary>
        public bool Initialize()
        {
            if (string.IsNullOrEmpty(_Definition.Widget))
            {
                return true;
            }
            AlertContent = _Device.ControlFactory.CreateWidget(_Definition.Widget) as WidgetControl;
            return AlertContent != null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && AlertContent != null)
            {
                AlertContent.Dispose();
                AlertContent = null;
            }
            if (disposing && Link != null)
            {
                Link.Dispose();
                Link = null;
            }
            base.Dispose(disposing);
        }
    }

    public class AlertCollection : ObservableCollection<Alert>, IDisposable
    {
        public void Dispose()
        {
            foreach (Alert alert in this.Where(a => a != null))
            {
                alert.Dispose();
            }
            Clear();
        }
    }

    public class AlertGroupCollection : ObservableCollection<AlertGroup>
    {
        private readonly ILogger _Log;

        public AlertGroupCollection(ILogger logger)
        {
            _Log = logger;
        }
    }
}
