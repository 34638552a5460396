using System.Threading;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using Xunit;

namespace SOLRELIO.Tests
{
    public class VariableTests
    {
        [Fact]
        public void EnumAndUnitVariablesTakeTheirEnumerationFromTheDevice()
        {
            var device = new FakeClientDevice();
            var units = new EnumerationDefinition { Name = "MassFlowUnits" };
            device.Enumerations["MassFlowUnits"] = units;
            device.Definitions["MFLOW_UNIT"] = new VariableDefinition { Name = "MFLOW_UNIT", Enum = "MassFlowUnits" };
            device.Definitions["MFLOW"] = new VariableDefinition { Name = "MFLOW", Unit = "MFLOW_UNIT" };

            var unit = new UnitVariable("MFLOW_UNIT", device);
            unit.Initialize();
            var plain = new EnumVariable("MFLOW", device);
            plain.Initialize();

            Assert.Same(units, unit.Enumeration);
            Assert.Null(plain.Enumeration);
        }

        [Fact]
        public void IntervalSubscriptionReadsRepeatedlyAndStoresValues()
        {
            var device = new FakeClientDevice();
            device.Values["MFLOW"] = 4.5f;
            var subscription = new DeviceDataIntervalSubscription("poll", device, "session") { SubscriptionInterval = 10 };
            subscription.AddItem(new Item("MFLOW"));
            int events = 0;
            subscription.DeviceSubscriptionEvent += (s, e) => Interlocked.Increment(ref events);

            subscription.Subscribe();
            for (int i = 0; i < 200 && events < 3; i++) Thread.Sleep(10);
            subscription.Unsubscribe();

            Assert.True(events >= 3);
            Assert.True(subscription.UpdatedOnce);
            Assert.Equal(4.5f, device.GetOrCreateVariable("MFLOW").Value);
        }

        [Fact]
        public void SubscriptionWithoutItemsDoesNotRead()
        {
            var device = new FakeClientDevice();
            new DeviceDataIntervalSubscription("empty", device, "s").Execute();
            Assert.Equal(0, device.Reads);
        }
    }
}
