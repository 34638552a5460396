/*
 * Builds the WPF face of a widget from its definition. Initialize needs Definition and Device set
 * first; it makes the controller through CreateDeviceWidget, links controller and widget both
 * ways, applies the definition's enabled and visible flags, then stacks one control per child
 * definition. ActivateWidget and DeactivateWidget hand polling to the controller's Subscribe and
 * Deactivate. Dispose stops polling, disposes the child controls and the controller's items, and
 * drops the controller.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// A widget as WPF shows it: its controls, created from its definition's children, stacked in
    /// order (unless a derived widget brings its own content). Its logic is its controller's,
    /// which CreateDeviceWidget makes; the widget polls its items while it is active.
    /// </summary>
    public class WidgetControl : UserControl, IControl
    {
        private bool _Enabled = true;
        private bool _Visible = true;

        public ControlDefinition Definition { get; set; }
        public IWidgetController Controller { get; set; }
        public IClientDevice Device { get; set; }

        public ILogger Logger
        {
            // The device's logger is used when none was set; with neither set, this is null.
            get { return _Logger ?? (Device == null ? null : Device.Logger); }
            set { _Logger = value; }
        }
        private ILogger _Logger;

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                // Dispatcher.Invoke runs the change on the control's own thread and waits for it,
                // so callers on other threads can set this.
                Dispatcher.Invoke(new Action(() => IsEnabled = value));
            }
        }

        public bool Visible
        {
            get { return _Visible; }
            set
            {
                _Visible = value;
                // Collapsed, not Hidden, so a hidden widget takes no room in the layout.
                Dispatcher.Invoke(new Action(() => Visibility = value ? Visibility.Visible : Visibility.Collapsed));
            }
        }

        /// <summary>The controller of this widget; a derived widget gives its own kind.</summary>
        protected virtual IWidgetController CreateDeviceWidget()
        {
            return new WidgetController(Device, Logger);
        }

        /// <summary>Makes the controller, then the controls of the definition.</summary>
        public virtual void Initialize()
        {
            if (Definition == null || Device == null)
            {
                Logger.Error("WidgetControl::Initialize: Failed to initialize the widget. Definition or Device is null", LogType.FileOnly);
                return;
            }
            // The controller is made before the controls, because the factory gets it for each
            // control.
            Controller = CreateDeviceWidget();
            Controller.Name = Definition.Name;
            // Only the concrete WidgetController takes the definition, whose mediator children its
            // Initialize reads; a derived controller of another kind gets none here.
            var controller = Controller as WidgetController;
            if (controller != null)
            {
                controller.Definition = Definition as WidgetDefinition;
            }
            Controller.Widget = this;
            IsEnabled = Definition.Enabled;
            Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            // Content a derived widget already set is kept as it is; without a factory no controls
            // can be made.
            if (Content != null || Device.ControlFactory == null)
            {
                return;
            }
            var panel = new StackPanel();
            // Children that are not ControlDefinitions are skipped; a child with IncludeIf is
            // built only when the device's feature set matches it.
            foreach (ControlDefinition child in Definition.Children.OfType<ControlDefinition>()
                .Where(c => string.IsNullOrEmpty(c.IncludeIf) || Device.IsFeatureSetMatch(c.IncludeIf)))
            {
                // A result that is not a UIElement cannot be placed in the panel and is left out.
                var control = Device.ControlFactory.CreateControl(Controller, child) as UIElement;
                if (control != null)
                {
                    panel.Children.Add(control);
                }
            }
            Content = panel;
        }

        /// <summary>Starts polling the widget's items.</summary>
        public virtual void ActivateWidget()
        {
            if (Controller != null)
            {
                // The controller's Subscribe also initializes its mediators on the first
                // activation.
                Controller.Subscribe();
            }
        }

        /// <summary>Stops polling.</summary>
        public virtual void DeactivateWidget()
        {
            if (Controller != null)
            {
                Controller.Deactivate();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>Stops polling and disposes the controls the widget holds.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            // Polling stops first, so no subscription update reaches controls while they are torn
            // down.
            DeactivateWidget();
            var panel = Content as Panel;
            if (panel != null)
            {
                foreach (IControl control in panel.Children.OfType<IControl>())
                {
                    control.Dispose();
                }
                panel.Children.Clear();
            }
            if (Controller != null)
            {
                // With the controller gone, ActivateWidget does nothing until Initialize runs
                // again.
                Controller.BindableItemCollection.Dispose();
                Controller = null;
            }
        }
    }
}
