using System;
using SOLRELIO.Configuration;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// Creates the controls and widgets of the UI configuration: the class a definition's type
    /// names, handed its definition, widget controller, device and logger, registered with the
    /// controller and initialized. A plain class: the classes are loaded by name, so it runs
    /// wherever the device does.
    /// </summary>
    public class ControlFactory
    {
        private readonly IClientDevice _Device;
        private readonly ITypeLoader _TypeLoader;
        private readonly ILogger _Log;

        public ControlFactory(IClientDevice device, ITypeLoader typeLoader, ILogger logger)
        {
            _Device = device;
            _TypeLoader = typeLoader;
            _Log = logger;
        }

        /// <summary>The control of the definition, registered with the controller; null when its type does not give one.</summary>
        public object CreateControl(IWidgetController controller, ControlDefinition definition)
        {
            IControl control = Create(definition);
            if (control == null)
            {
                return null;
            }
            control.Controller = controller;
            if (controller != null)
            {
                controller.AddControl(control);
            }
            control.Initialize();
            return control;
        }

        /// <summary>The widget of this name in the UI configuration, or null.</summary>
        public IControl CreateWidget(string name)
        {
            WidgetDefinition definition = _Device.UIConfiguration == null ? null : _Device.UIConfiguration.GetWidgetDefinition(name) as WidgetDefinition;
            if (definition == null)
            {
                _Log.Error(string.Format("ControlFactory::CreateWidget: {0} is no widget of the UI configuration", name), LogType.FileOnly);
                return null;
            }
            return CreateWidget(_Device, definition);
        }

        /// <summary>The widget of the definition; it makes its own controller when it initializes.</summary>
        public IControl CreateWidget(IClientDevice device, WidgetDefinition definition)
        {
            IControl widget = Create(definition);
            if (widget == null)
            {
                return null;
            }
            widget.Device = device;
            widget.Initialize();
            return widget;
        }

        private IControl Create(ControlDefinition definition)
        {
            if (definition == null || string.IsNullOrEmpty(definition.Type))
            {
                _Log.Error("ControlFactory::Create: the definition names no control type", LogType.FileOnly);
                return null;
            }
            Type type = _TypeLoader.LoadType(definition.Type);
            IControl control = type == null ? null : Activator.CreateInstance(type) as IControl;
            if (control == null)
            {
                _Log.Error(string.Format("ControlFactory::Create: {0} of {1} is no control", definition.Type, definition.Name), LogType.FileOnly);
                return null;
            }
            control.Definition = definition;
            control.Device = _Device;
            control.Logger = _Log;
            return control;
        }
    }
}
