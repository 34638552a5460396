using System;
using System.Threading;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;

namespace SOLRELIO.Client
{
    public interface IDeviceDataSubscription
    {
        string Name { get; }
        Priorities Priority { get; set; }
        int SubscriptionInterval { get; set; }
        event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent;
        void AddItem(Item item);
        void Subscribe();
        void Unsubscribe();
    }

    /// <summary>
    /// A set of device items read again and again on a thread of its own, every
    /// SubscriptionInterval milliseconds, from Subscribe until Unsubscribe. Each pass is Execute,
    /// which a derived class gives.
    /// </summary>
    public abstract class DeviceDataSubscription : IDeviceDataSubscription
    {
        protected ItemCollection _ItemsToSubscribeCollection = new ItemCollection();
        protected volatile bool _IsActive;
        protected DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;
        protected IClientDevice _Device;
        protected string _SessionID;
        protected DateTime _lastReadTime;
        private Thread _Thread;

        protected DeviceDataSubscription(string name, IClientDevice device, string sessionID)
        {
            Name = name;
            _Device = device;
            _SessionID = sessionID;
            Priority = Priorities.Normal;
            SubscriptionInterval = 1000;
        }

        public string Name { get; private set; }
        public Priorities Priority { get; set; }

        /// <summary>Milliseconds between the end of one read and the start of the next.</summary>
        public int SubscriptionInterval { get; set; }

        /// <summary>True once a read has delivered values.</summary>
        public bool UpdatedOnce { get; set; }

        public DateTime LastReadTime { get { return _lastReadTime; } }

        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent
        {
            add { _DeviceSubscriptionEvent += value; }
            remove { _DeviceSubscriptionEvent -= value; }
        }

        public void AddItem(Item item)
        {
            lock (_ItemsToSubscribeCollection)
            {
                if (!_ItemsToSubscribeCollection.Contains(item.Name))
                {
                    _ItemsToSubscribeCollection.Add(item);
                }
            }
        }

        /// <summary>Starts the reading thread; a second call while it runs does nothing.</summary>
        public void Subscribe()
        {
            if (_IsActive)
            {
                return;
            }
            _IsActive = true;
            _Thread = new Thread(Run) { IsBackground = true, Name = Name };
            _Thread.Start();
        }

        /// <summary>Stops the reading thread after its current pass.</summary>
        public void Unsubscribe()
        {
            _IsActive = false;
        }

        /// <summary>One pass: reads the items and raises the event.</summary>
        public abstract void Execute();

        /// <summary>Stores the values read in the device's variables of the same names.</summary>
        protected void UpdateVariableCollection(ItemValueResultCollection results)
        {
            foreach (ItemValueResult result in results)
            {
                if (result != null && StatusCode.IsGood(result.StatusCode))
                {
                    IVariable variable = _Device.GetOrCreateVariable(result.Name);
                    if (variable != null)
                    {
                        variable.Value = result.Value;
                    }
                }
            }
        }

        private void Run()
        {
            while (_IsActive)
            {
                Execute();
                Thread.Sleep(SubscriptionInterval);
            }
        }
    }
}
