using System.Threading;
using SOLRELIO.Delegates;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Hands a subscription's events on to the thread that made the dispatcher: through the
    /// synchronization context of that thread (the UI's), or at once on the subscription's
    /// thread when it has none.
    /// </summary>
    public class UIDispatcher
    {
        private readonly SynchronizationContext _Context;
        private DeviceSubscriptionEventDelegate _DeviceSubscriptionEvent;

        public UIDispatcher(IDeviceDataSubscription subscription)
        {
            _Context = SynchronizationContext.Current;
            if (subscription != null)
            {
                subscription.DeviceSubscriptionEvent += OnSubscriptionEvent;
            }
        }

        /// <summary>A subscription event, on the dispatcher's thread.</summary>
        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent
        {
            add { lock (this) { _DeviceSubscriptionEvent += value; } }
            remove { lock (this) { _DeviceSubscriptionEvent -= value; } }
        }

        private void OnSubscriptionEvent(object sender, SubscriptionEvent eventData)
        {
            if (_Context == null)
            {
                Raise(sender, eventData);
            }
            else
            {
                _Context.Post(state => Raise(sender, eventData), null);
            }
        }

        private void Raise(object sender, SubscriptionEvent eventData)
        {
            DeviceSubscriptionEventDelegate handler;
            lock (this)
            {
                handler = _DeviceSubscriptionEvent;
            }
            if (handler != null)
            {
                handler(sender, eventData);
            }
        }
    }
}
