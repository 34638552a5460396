using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.Delegates;
using SOLRELIO.Data;

namespace SOLRELIO.Client
{
    /// <summary>
    /// Derived from DeviceDataSubscription base class to override the Execute method 
    /// used in DeviceSubscription Thread.Execute Method implements the Read call
    /// to the DeviceController at the specified interval.
    /// </summary>
    public class DeviceDataIntervalSubscription : DeviceDataSubscription
    {
        #region Constructor 
        /// <summary>
        /// Adds no state of its own; the name, device and session ID are handed to the base
        /// subscription.
        /// </summary>
        public DeviceDataIntervalSubscription(string name, IClientDevice device, string sessionID) : base(name, device, sessionID)
        {
           
        }
        #endregion
        #region Overridden methods
        /// <summary>
        /// <see cref="SOLRELIO.Client.DeviceDataSubscription.Execute()"/>
        /// </summary>
        public override void Execute()
        {  
            //Check for the ItemCollection to have data before doing a Read call to DeviceController.
            if (_ItemsToSubscribeCollection == null || _ItemsToSubscribeCollection.Count == 0) return;

            //To do the Read call at the interval based on the isActive flag set by the Subscription.StartSubscription() to DeviceSubscriptionThread when started. 
            if (_IsActive && _DeviceSubscriptionEvent != null)
            {
                /*Makes the Read call at DeviceController level and stores the return values in the ProcessVariable value.
                * at the interval specified and loops back continously until to subscribe if the Subscription is still in StartActive Mode*/
                System.IAsyncResult returnValue = _Device.ReadAsync(new OperationContext { Priority = base.Priority, SessionID = base._SessionID, OperationMode = _Device.OperationMode }, _ItemsToSubscribeCollection, (response) =>
                {
                    // The time is stamped when the response arrives, even if it is null or the
                    // subscription has stopped, and again after the wait below.
                    _lastReadTime = System.DateTime.Now;

                    // Activity and the handler are checked again because the subscription can be
                    // stopped while the read is in flight. A missing result collection skips both
                    // the update and the event.
                    if (_Device != null && response != null && _IsActive && _DeviceSubscriptionEvent != null && response.ResultCollection != null)
                    {
                        //Is added as if any event subscribes to the Subscription it waits to get atleast one event
                        UpdatedOnce = true;

                        // Stored values are updated before the event is raised, so subscribers
                        // read the new values.
                        UpdateVariableCollection(response.ResultCollection);

                        //Is used to invoke a subscription event when any subscription updates with the subscription collection
                        if (_DeviceSubscriptionEvent != null)
                        {
                            SubscriptionEvent subEventData = new SubscriptionEvent(response);
                            _DeviceSubscriptionEvent(this, subEventData);
                        }
                    }
                });
                //Wait for the Thread to complete the Read operation which was issued along with the updates happening.
                if (returnValue != null && returnValue.AsyncWaitHandle != null)
                    returnValue.AsyncWaitHandle.WaitOne();

                // This runs after the wait returns, so the time marks when the read completed.
                // Without a wait handle nothing blocks here.
                _lastReadTime = System.DateTime.Now;
            }
        }
        #endregion
    }
}
