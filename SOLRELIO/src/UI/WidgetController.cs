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
using SOLRELIO.DeviceUI.Mediators;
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

        /// <summary>The user's value for the item; its mediators are told.</summary>
        void SetValue(string name, object value);

        /// <summary>Reads every item of the widget again.</summary>
        void RefreshAsync();

        /// <summary>Each control takes the enabled state of the item it shows.</summary>
        void RefreshControls();
        DataItem GetOrCreateBindableDataItem(string name);
        DataItem GetItem(string name);
        void AddControl(IControl control);
        IControl GetControl(string name);

        /// <summary>A value the pages of one method launch share by key, or null.</summary>
        object GetObject(string key);
        void SetObject(string key, object value);

        /// <summary>Whether a value the user entered failed its validation.</summary>
        bool IsInValidHotItemsExist();

        /// <summary>Drops the user's entry of the item: it shows the device's value again, where one was read.</summary>
        void ClearHotItem(string name);

        /// <summary>Drops the user's entries of all items.</summary>
        void ClearAllHotItems();

        /// <summary>Logs the error statuses of a write; true when the write failed.</summary>
        bool HandleErrorWarningMessages(WriteResponse response);

        IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback);

        IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback);

        /// <summary>Writes the values the user entered but those marked invalid; those the device took are no longer hot.</summary>
        IAsyncResult WriteHotItemsAsync(Core.Priorities priority, DeviceWriteCallback callback);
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
        private readonly Dictionary<string, object> _Objects = new Dictionary<string, object>();
        private readonly List<WidgetMediatorBase> _Mediators = new List<WidgetMediatorBase>();
        private bool _MediatorsAttached;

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

        /// <summary>The widget's definition; its MediatorDefinitions name the mediators attached.</summary>
        public WidgetDefinition Definition { get; set; }
        public DataItemCollection BindableItemCollection { get { return _Items; } }

        public bool IsDirty
        {
            get { lock (_Items) { return _Items.Any(item => item != null && item.IsHot); } }
        }

        /// <summary>Attaches the mediators the widget's definition names and initializes them.</summary>
        public virtual void Initialize()
        {
            if (_MediatorsAttached)
            {
                return;
            }
            _MediatorsAttached = true;
            foreach (MediatorDefinition mediator in Definition == null ? Enumerable.Empty<MediatorDefinition>() : Definition.Children.OfType<MediatorDefinition>())
            {
                Type type = Device.FDADeviceConfiguration.TypeLoader.LoadType(mediator.Type);
                if (type == null)
                {
                    _Log.Error(string.Format("WidgetController::Initialize: no mediator class {0}", mediator.Type), LogType.FileOnly);
                    continue;
                }
                _Mediators.Add((WidgetMediatorBase)Activator.CreateInstance(type, mediator.Name, this, _Log));
            }
            _Mediators.ForEach(m => m.Initialize());
        }

        /// <summary>Starts polling the widget's data items; each value read reaches its item.</summary>
        public virtual void Subscribe()
        {
            Initialize();
            _Mediators.ForEach(m => m.OnWidgetActivate());
            _Mediators.ForEach(m => m.InitializeSubscription());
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

        /// <summary>
        /// Values read reach the items of the same names, but for a value the user is editing; the
        /// item of a changed item's unit follows the new value (UpdateRelatedItem).
        /// </summary>
        protected virtual void OnSubscriptionEvent(object sender, SubscriptionEvent eventData)
        {
            foreach (ItemValueResult result in eventData.Response.ResultCollection.Where(r => r != null && StatusCode.IsGood(r.StatusCode)))
            {
                DataItem item = GetItem(result.Name);
                if (item != null && !item.IsHot && !Equals(item.DeviceValue, result.Value))
                {
                    item.SetDeviceValue(result.Value);
                    DataItem unit = GetItem(item.Definition.Unit);
                    if (unit != null)
                    {
                        unit.UpdateRelatedItem(result);
                    }
                    _Mediators.ForEach(m => m.DeviceValueChanged(this, new DataItemEventArgs(item)));
                }
            }
            _Mediators.ForEach(m => m.AfterSubscribe(this, eventData));
        }

        public void SetValue(string name, object value)
        {
            DataItem item = GetOrCreateBindableDataItem(name);
            if (item == null)
            {
                return;
            }
            item.Value = value;
            _Mediators.ForEach(m => m.UserValueChanged(this, new DataItemEventArgs(item)));
        }

        public void RefreshAsync()
        {
            var items = new ItemCollection();
            lock (_Items)
            {
                items.AddItems(_Items.Select(i => i.Name).ToArray());
            }
            ReadAsync(new OperationContext { SessionID = SessionID, OperationMode = Device.OperationMode }, items, response =>
            {
                foreach (ItemValueResult result in response.ResultCollection == null ? Enumerable.Empty<ItemValueResult>() : response.ResultCollection.Where(r => StatusCode.IsGood(r.StatusCode)))
                {
                    DataItem item = GetItem(result.Name);
                    if (item != null && !item.IsHot)
                    {
                        item.SetDeviceValue(result.Value);
                    }
                }
                _Mediators.ForEach(m => m.AfterReadItems(this, new ResultValueItemsEventArgs(response)));
            });
        }

        public void RefreshControls()
        {
            lock (_Controls)
            {
                foreach (IControl control in _Controls.Values.Where(c => !string.IsNullOrEmpty(c.Definition.DataItem)))
                {
                    DataItem item = GetItem(control.Definition.DataItem);
                    if (item != null)
                    {
                        control.Enabled = item.Enabled;
                    }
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

        public object GetObject(string key)
        {
            lock (_Objects)
            {
                object value;
                return _Objects.TryGetValue(key, out value) ? value : null;
            }
        }

        public void SetObject(string key, object value)
        {
            lock (_Objects)
            {
                _Objects[key] = value;
            }
        }

        public bool IsInValidHotItemsExist()
        {
            lock (_Items)
            {
                return _Items.Any(item => item != null && item.IsHot && !string.IsNullOrEmpty(item.ValidationError));
            }
        }

        public void ClearHotItem(string name)
        {
            DataItem item = GetItem(name);
            if (item != null)
            {
                ClearHot(item);
            }
        }

        public void ClearAllHotItems()
        {
            lock (_Items)
            {
                foreach (DataItem item in _Items.Where(item => item != null && item.IsHot))
                {
                    ClearHot(item);
                }
            }
        }

        /// <summary>As the alert widget clears its items: the device's value comes back where there is one, else the entry stays, no longer hot.</summary>
        private static void ClearHot(DataItem item)
        {
            if (item.DeviceValue != null && item.Value != null)
            {
                item.SetDeviceValue(item.DeviceValue);
            }
            item.IsHot = false;
        }

        public bool HandleErrorWarningMessages(WriteResponse response)
        {
            bool failed = response == null || StatusCode.IsError(response.Status);
            if (failed)
            {
                _Log.Error(string.Format("{0}: the write failed", Name), LogType.FileOnly);
            }
            return failed;
        }

        public IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback)
        {
            return Device.ReadAsync(context, items, callback);
        }

        public IAsyncResult WriteHotItemsAsync(Core.Priorities priority, DeviceWriteCallback callback)
        {
            List<DataItem> hot;
            lock (_Items)
            {
                hot = _Items.Where(item => item != null && item.IsHot && string.IsNullOrEmpty(item.ValidationError)).ToList();
            }
            var values = new ItemValueCollection();
            values.AddRange(hot.Select(item => new ItemValue(item.Name, item.UserValue)));
            _Mediators.ForEach(m => m.BeforeWriteItems(this, new WriteItemsEventArgs(values)));
            return Device.WriteAsync(new OperationContext { Priority = priority, SessionID = SessionID }, values, response =>
            {
                foreach (DataItem item in hot.Where(i => response.ResultCollection != null && response.ResultCollection.Contains(i.Name) && StatusCode.IsGood(response.ResultCollection[i.Name].StatusCode)))
                {
                    item.SetDeviceValue(item.UserValue);
                }
                callback(response);
            });
        }

        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback)
        {
            return Device.WriteAsync(context, items, callback);
        }
    }
}
