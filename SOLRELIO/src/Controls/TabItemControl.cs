/*
 * Builds a tab from a TabItemDefinition. Initialize validates the definition and applies MaxWidth.
 * BuildLayout then asks the device's ControlFactory for one header control and one body control,
 * taken from the definition's Header and Body elements. Margin, enabled state and visibility are
 * applied last. Definition, Controller, Device and Logger are plain properties that must be set
 * before Initialize, and Logger is used without a null check. Dispose passes disposal on to the
 * header and body when they are IControl, then drops the device, controller and definition
 * references.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.Controls
{
    public class TabItemControl : TabItem, IControl
    {
        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }
        public ILogger Logger { get; set; }
        /// <summary>
        /// These public backing fields start false and change only through the Enabled and Visible
        /// setters, not through Initialize.
        /// </summary>
        public bool _Enabled = false;
        public bool _Visible = false;

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;

                // Property writes on the tab must happen on its UI thread. From another thread the
                // write is marshalled with a blocking Invoke, while PropertyChanged is still
                // raised on the calling thread.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(() => { this.IsEnabled = _Enabled; }));
                }
                else
                {
                    this.IsEnabled = _Enabled;
                }
                OnPropertyChanged("Enabled");
            }
        }

        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;

                if (!Dispatcher.CheckAccess())
                {
                    // The lambda captures value, so the marshalled write uses the value passed to
                    // this setter.
                    Dispatcher.Invoke(new Action(() => { this.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }));
                }
                else
                {
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
                OnPropertyChanged("Visible");
            }
        }

        protected PropertyChangedEventHandler _PropertyChanged; // declare event for property change notification


        //custom event to allow all the access the property
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
            }

            remove
            {
                _PropertyChanged -= value;
            }
        }

        // required to raise the property change event
        protected void OnPropertyChanged(String info)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        public virtual void Initialize()
        {
            if (Definition == null)
            {
                Logger.Error("TabItemControl::Initialize: Failed to Initialize TabItemControl. Definition is null", LogType.FileOnly);
                return;
            }

            var layoutDef = this.Definition as TabItemDefinition;

            if (layoutDef == null)
            {
                Logger.Error("TabItemControl::Initialize: Failed to Initialize TabItemControl. Unable to typecast Definition to TabItemDefinition", LogType.FileOnly);
                return;
            }
            // A MaxWidth of zero or less keeps the tab's current MaxWidth.
            this.MaxWidth = Definition.MaxWidth > 0 ? Definition.MaxWidth : this.MaxWidth;
            
            // The layout is built before margin, enabled state and visibility are applied. A
            // failure inside BuildLayout only logs, so those three are still applied afterwards.
            BuildLayout(layoutDef);

            SetMargin(layoutDef);
            // These set the WPF properties directly, so the Enabled and Visible properties keep
            // their field values and no PropertyChanged is raised.
            this.IsEnabled = Definition.Enabled;
            this.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetMargin(ControlDefinition ctrlDefinition)
        {
            if (String.IsNullOrEmpty(ctrlDefinition.Margin))
            {
                Logger.Debug("TabItemControl::SetMargin: Failed to set Margin. No Margin definitions found", LogType.FileOnly);
                return;
            }

            // Empty entries are dropped before counting, so "4,,2,4,0" yields the four values 4,
            // 2, 4 and 0; entries beyond the fourth are ignored.
            string[] margin = ctrlDefinition.Margin.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (margin.Count() < 4)
            {
                Logger.Debug("TabItemControl::SetMargin: Failed to set Margin. Margin definition is invalid", LogType.FileOnly);
                return;
            }

            // Each part is parsed with the current culture in left, top, right, bottom order. The
            // first part that fails stops the method and leaves the existing Margin unchanged. For
            // example, "4,2,4,0" gives Thickness(4,2,4,0).
            double leftMargin;
            if (!double.TryParse(margin[0].ToString(), out leftMargin))
            {
                Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Left margin data {0} is invalid", margin[0]), LogType.FileOnly);
                return;
            }

            double topMargin;
            if (!double.TryParse(margin[1].ToString(), out topMargin))
            {
                Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Top margin data {0} is invalid", margin[1]), LogType.FileOnly);
                return;
            }

            double rightMargin;
            if (!double.TryParse(margin[2].ToString(), out rightMargin))
            {
                Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Right margin data {0} is invalid", margin[2]), LogType.FileOnly);
                return;
            }

            double bottomMargin = 0;
            if (!double.TryParse(margin[3].ToString(), out bottomMargin))
            {
                Logger.Debug(string.Format("TabItemControl::SetMargin: Failed to set Margin. Bottom margin data {0} is invalid", margin[3]), LogType.FileOnly);
                return;
            }

            this.Margin = new Thickness(leftMargin, topMargin, rightMargin, bottomMargin);

        }

        private void BuildLayout(TabItemDefinition layout)
        {
            if (layout == null)
            {
                Logger.Error("TabItemControl::BuildLayout: Failed to build TabItemControl. Layout Definition is null", LogType.FileOnly);
                return;
            }

            if (this.Device == null || this.Device.ControlFactory == null || Controller == null)
            {
                Logger.Error("TabItemControl::BuildLayout: Failed to build TabItemControl. Device or ControlFactory or Controller object is null", LogType.FileOnly);
                return;
            }

            // A missing or wrongly typed Header element stops the build before the body is read,
            // so neither the header nor the content is set.
            var headerDef = layout.GetElement("Header") as TabHeaderDefinition;
            if (headerDef == null)
            {
                Logger.Error("TabItemControl::BuildLayout: Failed to Get Element Header. Unable to typeCast Header to TabHeaderDefinition", LogType.FileOnly);
                return;
            }

            // Only the first child is used, because of the break. A header with no children leaves
            // Header unchanged, and a child that is not a ControlDefinition is passed to
            // CreateControl as null.
            foreach (IConfigurationElement childDef in headerDef.Children)
            {
                var controlDef = childDef as ControlDefinition;
                this.Header = this.Device.ControlFactory.CreateControl(Controller, controlDef);
                break;
            }

            var bodyDef = layout.GetElement("Body") as TabBodyDefinition;
            if (bodyDef == null)
            {
                Logger.Error("TabItemControl::BuildLayout: Failed to Get Element Body. Unable to typeCast Body to TabBodyDefinition", LogType.FileOnly);
                return;
            }

            // The body follows the same rule: its first child becomes Content, whatever
            // CreateControl returns.
            foreach (IConfigurationElement childDef in bodyDef.Children)
            {
                var controlDef = childDef as ControlDefinition;
                this.Content = this.Device.ControlFactory.CreateControl(Controller, controlDef);
                break;
            }
        }

        /// <summary>
        /// Only logs when Device is null; in every other case it does nothing.
        /// </summary>
        public void Close()
        {
            if (this.Device == null)
            {
                Logger.Error("TabItemControl::Close: Failed to Remove Control. Device object is null", LogType.FileOnly);
                return;
            }
        }

        /// <summary>
        /// Does no culture handling, and this method does not pass the change on to the header and
        /// body controls.
        /// </summary>
        public void OnCultureChanged(String culture)
        {

        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reading Header and Content from another thread throws, because WPF dependency properties
        /// check dispatcher access, so this must run on the tab's UI thread.
        /// </summary>
        public virtual void Dispose(bool disposable)
        {
            if (disposable)
            {

                var header = this.Header as IControl;
                if (header != null)
                {
                    header.Dispose();
                    // Clearing the local variable leaves the Header property, and below it the
                    // Content property, still referring to the disposed controls.
                    header = null;
                }

                var content = this.Content as IControl;
                if (content != null)
                {
                    content.Dispose();
                    content = null;
                }

                if (this.Device != null)
                {
                    this.Device = null;
                }

                // Controller and Definition are dropped, so a later Initialize would stop at the
                // null Definition check.
                this.Controller = null;
                this.Definition = null;
            }
        }

        #endregion
    }
}
