using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>A control of a widget, as the widget's logic reaches it.</summary>
    public interface IControl : IDisposable
    {
        ControlDefinition Definition { get; set; }
        IWidgetController Controller { get; set; }
        IClientDevice Device { get; set; }
        ILogger Logger { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        void Initialize();
    }

    /// <summary>What a widget's pages, mediators and controls reach the device through.</summary>
    public interface IWidgetController
    {
        IClientDevice Device { get; }
        IResourceProvider ResourceProvider { get; }
        string Name { get; set; }
        string SessionID { get; }
        IControl Widget { get; set; }
        DataItemCollection BindableItemCollection { get; }

        /// <summary>Whether an item holds a value the user entered and that is not yet written.</summary>
        bool IsDirty { get; }

        void Initialize();
        void Subscribe();
        void Deactivate();
        DataItem GetOrCreateBindableDataItem(string name);
        DataItem GetItem(string name);
        void AddControl(IControl control);
        IControl GetControl(string name);

        IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback);

        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback);
    }

    /// <summary>
    /// The logic behind a widget, in a plain class so that it runs without WPF: its data items,
    /// kept up to date from the device by a subscription while the widget is active, its controls
    /// by name, and reads and writes to the device.
    /// </summary>
    public class WidgetController : IWidgetController
    {
        protected ILogger _Log;
        private readonly DataItemCollection _Items = new DataItemCollection();
        private readonly Dictionary<string, IControl> _Controls = new Dictionary<string, IControl>();
        private DeviceDataIntervalSubscription _Subscription;

        public WidgetController(IClientDevice device, ILogger logger)
        {
            Device = device;
            _Log = logger;
            SessionID = Guid.NewGuid().ToString();
        }

        public IClientDevice Device { get; private set; }
        public IResourceProvider ResourceProvider { get { return Device == null ? null : Device.ResourceProvider; } }
        public string Name { get; set; }
        public string SessionID { get; private set; }
        public IControl Widget { get; set; }
        public DataItemCollection BindableItemCollection { get { return _Items; } }

        public bool IsDirty
        {
            get { lock (_Items) { return _Items.Any(item => item != null && item.IsHot); } }
        }

        public virtual void Initialize()
        {
        }

        /// <summary>Starts polling the widget's data items; each value read reaches its item.</summary>
        public virtual void Subscribe()
        {
            if (_Subscription == null)
            {
                _Subscription = new DeviceDataIntervalSubscription(Name ?? SessionID, Device, SessionID);
                _Subscription.DeviceSubscriptionEvent += OnSubscriptionEvent;
                Device.AddSubscription(_Subscription);
            }
            lock (_Items)
            {
                foreach (DataItem item in _Items)
                {
                    _Subscription.AddItem(new Item(item.Name));
                }
            }
            _Subscription.Subscribe();
        }

        /// <summary>Stops polling.</summary>
        public virtual void Deactivate()
        {
            if (_Subscription != null)
            {
                Device.RemoveSubscription(_Subscription);
                _Subscription = null;
            }
        }

        /// <summary>Values read reach the items of the same names, but for a value the user is editing.</summary>
        protected virtual void OnSubscriptionEvent(object sender, SubscriptionEvent eventData)
        {
            foreach (ItemValueResult result in eventData.Response.ResultCollection.Where(r => r != null && StatusCode.IsGood(r.StatusCode)))
            {
                DataItem item = GetItem(result.Name);
                if (item != null && !item.IsHot)
                {
                    item.SetDeviceValue(result.Value);
                }
            }
        }

        public DataItem GetItem(string name)
        {
            lock (_Items)
            {
                return _Items[name];
            }
        }

        /// <summary>The widget's item of this name, created by the device on first use.</summary>
        public DataItem GetOrCreateBindableDataItem(string name)
        {
            lock (_Items)
            {
                DataItem item = _Items[name];
                if (item == null && Device != null)
                {
                    item = Device.CreateBindableDataItem(name);
                    if (item != null)
                    {
                        _Items.Add(item);
                        if (_Subscription != null)
                        {
                            _Subscription.AddItem(new Item(name));
                        }
                    }
                }
                return item;
            }
        }

        public void AddControl(IControl control)
        {
            lock (_Controls)
            {
                _Controls[control.Definition.Name] = control;
            }
        }

        /// <summary>The control of this name that the widget created, or null.</summary>
        public IControl GetControl(string name)
        {
            lock (_Controls)
            {
                IControl control;
                return name != null && _Controls.TryGetValue(name, out control) ? control : null;
            }
        }

        public IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback)
        {
            return Device.ReadAsync(context, items, callback);
        }

        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback)
        {
            return Device.WriteAsync(context, items, callback);
        }
    }
}
