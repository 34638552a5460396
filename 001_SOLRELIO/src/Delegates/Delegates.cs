using SOLRELIO.Client;

namespace SOLRELIO.Delegates
{
    public delegate void DeviceReadCallback(ReadResponse response);

    public delegate void DeviceSubscriptionEventDelegate(object sender, SubscriptionEvent eventData);
}
