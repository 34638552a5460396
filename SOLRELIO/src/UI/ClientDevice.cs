/*
 * Presents a device to the UI by keeping its loaded configurations, a lazily filled table of
 * variables and a table of data subscriptions, both keyed by name. `Initialize` must run first: it
 * builds the configurations, resources, feature manager and control factory, and the variable and
 * data item methods rely on them. `ReadAsync` and `WriteAsync` run the abstract `Read` and `Write`
 * on their own tasks. They copy good results into the variables, send accepted writes to the audit
 * trail in Online mode, and then hand the response to the caller's callback. The tasks touch the
 * same tables as UI callers, so each table is locked on itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.DeviceRegister;
using SOLRELIO.DTM.Parsers;
using SOLRELIO.Feature;
using SOLRELIO.Localization;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>
    /// The device as the user interface sees it: the device and UI configurations and resource
    /// strings of its package, its variables, subscriptions and features. Reads and writes go to
    /// the business object through Read and Write, which a derived class gives.
    /// </summary>
    public abstract class ClientDevice : IClientDevice, IDisposable
    {
        protected ILogger _Log;
        protected IDPIPackage _Package;
        protected IDPIContainer _Container;
        protected DeviceDefinition _Definition;
        protected IResourceProvider _ResourceProvider;
        protected ConfigChangeManager _ConfigChangeManager;
        /// <summary>Shows the overlay of this name; set by the view that hosts the device.</summary>
        protected Action<string> _ShowOverlay;
        /// <summary>Shows the method wizard of this name; set by the view that hosts the device.</summary>
        protected Action<string> _ShowMethodOverlay;
        /// <summary>
        /// Shared by UI callers and the read and write task threads, so every access locks this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, IVariable> _Variables = new Dictionary<string, IVariable>();
        /// <summary>
        /// Keyed by subscription name, so adding one whose name is already present replaces the
        /// earlier entry.
        /// </summary>
        private readonly Dictionary<string, IDeviceDataSubscription> _Subscriptions = new Dictionary<string, IDeviceDataSubscription>();

        /// <summary>
        /// Only the logger and package are resolved here; configurations, resources and factories
        /// wait for `Initialize`.
        /// </summary>
        protected ClientDevice(DeviceDefinition deviceDefinition, IDPIContainer container)
        {
            _Definition = deviceDefinition;
            _Container = container;
            _Log = container.Resolve<ILogger>();
            _Package = container.Resolve<IDPIPackage>();
        }

        public OperationMode OperationMode { get; set; }
        public UserLevel UserLevel { get; set; }
        public ILogger Logger { get { return _Log; } }
        public IDPIPackage Package { get { return _Package; } }
        public IResourceProvider ResourceProvider { get { return _ResourceProvider; } }
        public DeviceConfiguration FDADeviceConfiguration { get; private set; }
        public UIConfiguration UIConfiguration { get; private set; }
        public FeatureManager FeatureManager { get; private set; }
        /// <summary>
        /// Numeric code of the last `Read`'s overall status, set on the read task's thread.
        /// </summary>
        public int DeviceCommunicationStatus { get; private set; }
        public ControlFactory ControlFactory { get; private set; }

        /// <summary>
        /// Both events store their handlers in the protected delegates, so derived classes can
        /// raise them.
        /// </summary>
        public event Action<string> ShowOverlay { add { _ShowOverlay += value; } remove { _ShowOverlay -= value; } }
        public event Action<string> ShowMethodOverlay { add { _ShowMethodOverlay += value; } remove { _ShowMethodOverlay -= value; } }

        /// <summary>Loads the package's configurations and resource strings and creates the features.</summary>
        public virtual bool Initialize()
        {
            FDADeviceConfiguration = new DeviceConfiguration(_Container.TypeLoader, _Log);
            UIConfiguration = new UIConfiguration(_Container.TypeLoader, _Log);
            // The `||` short-circuits, so a failed device configuration skips the UI load. On
            // false, the resource provider, feature manager and control factory stay null.
            if (!FDADeviceConfiguration.Load(_Definition.DeviceConfigurationPath) || !UIConfiguration.Load(_Definition.UIConfigurationPath))
            {
                _Log.Error("ClientDevice::Initialize: the device or UI configuration did not load", LogType.FileOnly);
                return false;
            }
            // Both configurations are initialized only after both loaded.
            FDADeviceConfiguration.Initialize();
            UIConfiguration.Initialize();
            _ResourceProvider = new ResourceProvider(_Package, _Definition.ResourcesPath, _Log);
            // The feature manager and control factory receive this device, so they are created
            // last, once configurations and resources exist.
            FeatureManager = new FeatureManager(this, FDADeviceConfiguration, _Container.TypeLoader, _Log);
            ControlFactory = new ControlFactory(this, _Container.TypeLoader, _Log);
            return true;
        }

        protected abstract StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection);

        protected abstract StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection);

        /// <summary>Reads on a thread of its own (a reply may wait long); the variables of the items read take their values.</summary>
        public IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback)
        {
            // `LongRunning` asks the scheduler for a dedicated thread, so a slow `Read` does not
            // hold a pool thread.
            return Task.Factory.StartNew(() =>
            {
                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnostics;
                StatusCode status = Read(context, items, out values, out diagnostics);
                // Recorded before the values are checked, so it updates even when `Read` returns
                // no values.
                DeviceCommunicationStatus = (int)status.Code;
                if (values != null)
                {
                    // Null entries and entries with a bad status are skipped. Reads only update
                    // variables that already exist; they never create one.
                    foreach (ItemValueResult value in values.Where(v => v != null && StatusCode.IsGood(v.StatusCode)))
                    {
                        IVariable variable;
                        if (TryGetVariable(value.Name, out variable))
                        {
                            variable.Value = value.Value;
                        }
                    }
                }
                // Runs on the task thread and receives all values, including the bad ones that
                // were skipped above.
                callback(new ReadResponse(status, values));
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Writes on a thread of its own; each item the device took updates its variable and goes to
        /// the audit trail with its old and new value.
        /// </summary>
        public IAsyncResult WriteAsync(OperationContext context, ItemValueCollection items, DeviceWriteCallback callback)
        {
            return Task.Factory.StartNew(() =>
            {
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;
                StatusCode status = Write(context, items, out results, out diagnostics);
                var auditTrail = new List<VariableAuditTrailData>();
                foreach (ItemValue item in items)
                {
                    // An item counts only when the results hold an entry under its name with a
                    // good status. With null results nothing is applied, but the callback still
                    // runs.
                    if (results == null || !results.Contains(item.Name) || !StatusCode.IsGood(results[item.Name].StatusCode))
                    {
                        continue;
                    }
                    // Unlike a read, a write creates the variable when it is missing.
                    IVariable variable = GetOrCreateVariable(item.Name);
                    object oldValue = variable.Value;
                    variable.Value = item.Value;
                    // Null values become empty strings. For example, writing 5 to a new variable
                    // whose value is null records "" as old and 5 as new.
                    auditTrail.Add(new VariableAuditTrailData(item.Name, oldValue ?? string.Empty, item.Value ?? string.Empty));
                }
                // In any other mode the variables still change, but nothing is logged.
                if (auditTrail.Count > 0 && OperationMode == OperationMode.Online)
                {
                    LogAuditTrailVaraibleEvents(auditTrail);
                }
                callback(new WriteResponse(status, results));
            }, TaskCreationOptions.LongRunning);
        }

        public EnumerationDefinition GetEnumeration(string name)
        {
            return FDADeviceConfiguration.GetEnumeration(name);
        }

        public VariableDefinition GetVariableDefinition(string name)
        {
            return FDADeviceConfiguration.GetVariableDefinition(name);
        }

        /// <summary>The variable of this name; its class follows its definition's type.</summary>
        public IVariable GetOrCreateVariable(string name)
        {
            // Lookup and creation share one lock, so two threads asking for the same name get the
            // same instance.
            lock (_Variables)
            {
                IVariable variable;
                if (_Variables.TryGetValue(name, out variable))
                {
                    return variable;
                }
                VariableDefinition definition = FDADeviceConfiguration.GetVariableDefinition(name);
                // With no definition, an empty type name or a type the loader cannot find, `type`
                // is null and a plain `Variable` is made.
                Type type = definition == null || string.IsNullOrEmpty(definition.Type) ? null : _Container.TypeLoader.LoadType(definition.Type);
                // A custom class needs a public constructor taking the name and this device.
                variable = type == null ? new Variable(name, this) : (IVariable)Activator.CreateInstance(type, name, this);
                if (definition != null)
                {
                    // Only defined variables are initialized; a name missing from the
                    // configuration gets a bare `Variable` that is still cached.
                    variable.Initialize();
                }
                _Variables[name] = variable;
                return variable;
            }
        }

        /// <summary>
        /// A new data item for the variable: of the class its definition's dataItem names, else an
        /// EnumDataItem for a variable with an enumeration, else a DataItem. Null for a name the
        /// device configuration does not hold.
        /// </summary>
        public Controls.DataItem CreateBindableDataItem(string name)
        {
            VariableDefinition definition = FDADeviceConfiguration.GetVariableDefinition(name);
            if (definition == null)
            {
                return null;
            }
            // `DataItem` takes precedence over `Enum`. For example, a definition with `Enum`
            // "Mode" and no `DataItem` yields an `EnumDataItem`.
            Type type = !string.IsNullOrEmpty(definition.DataItem) ? _Container.TypeLoader.LoadType(definition.DataItem)
                : string.IsNullOrEmpty(definition.Enum) ? typeof(Controls.DataItem) : typeof(Controls.EnumDataItem);
            // The chosen class needs a constructor taking the definition, device, resource
            // provider and logger.
            return (Controls.DataItem)Activator.CreateInstance(type, definition, this, _ResourceProvider, _Log);
        }

        private bool TryGetVariable(string name, out IVariable variable)
        {
            lock (_Variables)
            {
                return _Variables.TryGetValue(name, out variable);
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            // False before `Initialize` has created the feature manager, or when initialization
            // failed.
            return FeatureManager != null && FeatureManager.IsFeatureEnabled(name);
        }

        public bool IsFeatureSetMatch(string includeIf)
        {
            return FeatureManager != null && FeatureManager.IsFeatureSetMatch(includeIf);
        }

        public void AddSubscription(IDeviceDataSubscription subscription)
        {
            lock (_Subscriptions)
            {
                _Subscriptions[subscription.Name] = subscription;
            }
        }

        public void RemoveSubscription(IDeviceDataSubscription subscription)
        {
            lock (_Subscriptions)
            {
                // Removes whatever is stored under this subscription's name.
                _Subscriptions.Remove(subscription.Name);
            }
            // Unsubscribing happens outside the lock; subscriptions that are not
            // `DeviceDataSubscription` are only dropped from the table.
            var dataSubscription = subscription as DeviceDataSubscription;
            if (dataSubscription != null)
            {
                dataSubscription.Unsubscribe();
            }
        }

        public IDeviceDataSubscription GetSubscription(string name)
        {
            lock (_Subscriptions)
            {
                IDeviceDataSubscription subscription;
                return _Subscriptions.TryGetValue(name, out subscription) ? subscription : null;
            }
        }

        /// <summary>Starts watching the configuration parameters of the manager for changes.</summary>
        protected void InitializeConfigChangeManager(ConfigChangeManager manager)
        {
            // Added to the table before subscribing, so `Dispose` will unsubscribe it.
            AddSubscription(manager.Subscription);
            manager.Subscription.Subscribe();
        }

        public virtual bool IsObserver()
        {
            return OperationMode == OperationMode.Observer;
        }

        /// <summary>
        /// The default does nothing; derived devices override it to cancel pending requests.
        /// </summary>
        public virtual void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
        }

        public abstract bool ExpireCache();

        public abstract bool ExpireCacheParameters(List<string> parameters);

        public abstract MessageBoxResult ShowUserDialog(string msgContent, string title, MessageButtons msgBoxBtn, MessageType msgType, MessageDefault defaultBtn, bool localizedString = false);

        public abstract void LaunchPopup(string popupName);

        public abstract void LaunchMethod(string methodName);

        /// <summary>Called when the overlay or method wizard that LaunchPopup or LaunchMethod showed closes.</summary>
        public virtual void OnOverlayClosed(object sender)
        {
        }

        public abstract void LogAuditTrailVaraibleEvents(List<VariableAuditTrailData> auditTrailCollection);

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>Stops every subscription.</summary>
        protected virtual void Dispose(bool disposable)
        {
            // Only `DeviceDataSubscription` entries are unsubscribed, while the lock is held; all
            // entries are then cleared.
            lock (_Subscriptions)
            {
                foreach (DeviceDataSubscription subscription in _Subscriptions.Values.OfType<DeviceDataSubscription>())
                {
                    subscription.Unsubscribe();
                }
                _Subscriptions.Clear();
            }
        }
    }
}
