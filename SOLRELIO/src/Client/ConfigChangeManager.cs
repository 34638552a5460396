using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Watches the device's configuration change counters (the parameters a derived class names)
    /// every monitorInterval seconds and keeps the last value of each. The map is handed out as
    /// text for the business object to keep between sessions; a counter that differs from the map
    /// means the configuration changed, which is logged.
    /// </summary>
    public abstract class ConfigChangeManager
    {
        private readonly IClientDevice _Device;
        private ItemValueCollection _Map = new ItemValueCollection();

        protected ConfigChangeManager(IClientDevice device, int monitorInterval)
        {
            _Device = device;
            var subscription = new DeviceDataIntervalSubscription("ConfigChangeManager", device, Guid.NewGuid().ToString());
            subscription.SubscriptionInterval = monitorInterval * 1000;
            foreach (string name in GetConfigParameters())
            {
                subscription.AddItem(new Item(name));
            }
            subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
            Subscription = subscription;
        }

        public DeviceDataSubscription Subscription { get; private set; }

        public abstract List<string> GetConfigParameters();

        public string GetConfigurationData()
        {
            lock (_Map)
            {
                return Serializer<ItemValueCollection>.Serialize(_Map);
            }
        }

        /// <summary>Restores a map from GetConfigurationData; other text leaves an empty map.</summary>
        public void SetConfigurationData(string data)
        {
            ItemValueCollection map = string.IsNullOrEmpty(data) ? null : Serializer<ItemValueCollection>.Deserialize(data) as ItemValueCollection;
            lock (_Map)
            {
                _Map = map ?? new ItemValueCollection();
            }
        }

        private void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventData)
        {
            lock (_Map)
            {
                foreach (ItemValueResult result in eventData.Response.ResultCollection.Where(r => StatusCode.IsGood(r.StatusCode) && r.Value != null))
                {
                    ItemValue known = _Map.FirstOrDefault(v => v.Name == result.Name);
                    if (known == null)
                    {
                        _Map.Add(new ItemValue(result.Name, result.Value.ToString()));
                    }
                    else if (!Equals(known.Value, result.Value.ToString()))
                    {
                        _Device.Logger.Info(string.Format("ConfigChangeManager: {0} changed from {1} to {2}", result.Name, known.Value, result.Value), LogType.FileOnly);
                        known.Value = result.Value.ToString();
                    }
                }
            }
        }
    }
}
