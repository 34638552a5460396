using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Controls
{
    /// <summary>
    /// A layout of the UI configuration: the controls of its definition's children, created by
    /// the control factory with the layout's controller, in a panel.
    /// </summary>
    public abstract class LayoutControl : UserControl, IControl
    {
        private bool _Enabled = true;
        private bool _Visible = true;

        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }
        public ILogger Logger { get; set; }

        /// <summary>The panel the controls go into.</summary>
        protected abstract Panel Panel { get; }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                Dispatcher.Invoke(new Action(() => IsEnabled = value));
            }
        }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                Dispatcher.Invoke(new Action(() => Visibility = value ? Visibility.Visible : Visibility.Collapsed));
            }
        }

        public virtual void Initialize()
        {
            if (Definition == null || Device == null || Device.ControlFactory == null)
            {
                Logger.Error("LayoutControl::Initialize: Failed to build the layout. Definition or Device is null", LogType.FileOnly);
                return;
            }
            IsEnabled = _Enabled = Definition.Enabled;
            _Visible = Definition.Visible;
            Visibility = _Visible ? Visibility.Visible : Visibility.Collapsed;
            if (Definition.Width != -1)
            {
                Width = Definition.Width;
            }
            foreach (ControlDefinition child in Definition.Children.OfType<ControlDefinition>()
                .Where(c => !c.LazyLoad && (string.IsNullOrEmpty(c.IncludeIf) || Device.IsFeatureSetMatch(c.IncludeIf))))
            {
                object created = Device.ControlFactory.CreateControl(Controller, child);
                var control = created as UIElement ?? (created is StaticTextBlock ? new StaticTextBlockView((StaticTextBlock)created) : null);
                if (control != null)
                {
                    Panel.Children.Add(control);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IControl control in Panel.Children.OfType<IControl>())
                {
                    control.Dispose();
                }
                Panel.Children.Clear();
            }
        }
    }

    /// <summary>Its controls one after the other, vertically unless the definition says Horizontal.</summary>
    public class StackLayout : LayoutControl
    {
        private readonly StackPanel _Panel = new StackPanel();

        public StackLayout()
        {
            Content = _Panel;
        }

        protected override Panel Panel { get { return _Panel; } }

        public override void Initialize()
        {
            var layout = Definition as LayoutDefinition;
            _Panel.Orientation = layout != null && layout.Orientation == OrientationType.Horizontal ? Orientation.Horizontal : Orientation.Vertical;
            base.Initialize();
        }
    }

    /// <summary>Its controls stacked in a box headed by the definition's label.</summary>
    public class GroupBoxLayout : LayoutControl
    {
        private readonly StackPanel _Panel = new StackPanel();
        private readonly GroupBox _Box = new GroupBox();

        public GroupBoxLayout()
        {
            _Box.Content = _Panel;
            Content = _Box;
        }

        protected override Panel Panel { get { return _Panel; } }

        public override void Initialize()
        {
            if (Definition != null && Device != null && Device.ResourceProvider != null)
            {
                _Box.Header = Device.ResourceProvider.GetString(Definition.Label);
            }
            base.Initialize();
        }
    }
}
