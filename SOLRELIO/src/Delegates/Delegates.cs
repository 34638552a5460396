/*
 * Declares the callback and event delegate types for asynchronous device reads and writes,
 * variable value changes and subscription events.
 */
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.Delegates
{
    public delegate void DeviceReadCallback(ReadResponse response);

    public delegate void ValueChangedDelegate(object sender, ValueChangedEventArgs args);

    public delegate void DeviceWriteCallback(WriteResponse response);

    public delegate void DeviceSubscriptionEventDelegate(object sender, SubscriptionEvent eventData);
}
