/*
 * Checks the UI device built over a connected DTM: writes and reads through it, method launching
 * and feature reads. It also covers the formatters and validators built on it, printed values with
 * units, variable classes and subscriptions. Each test gets a new PrintingDtm on an FFTransmitter,
 * with an auditing frame that collects the audit entries. Read and Write wrap the asynchronous
 * calls and block until the response. ReadFeatures runs feature reads through a ReadFeatures
 * object on a throwaway WidgetController.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DeviceRegister;
using SOLRELIO.DTM;
using SOLRELIO.DTM5700FF;
using SOLRELIO.DTM5700FFBL;
using SOLRELIO.UI;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>
    /// The user interface device as the control builds it: a container holding the business
    /// object, the class and files the device registry names, initialized online.
    /// </summary>
    public class UIDeviceTests : IDisposable
    {
        /// <summary>The business object with its device part at hand, for the print items.</summary>
        class PrintingDtm : Device5700FFDTM
        {
            /// <summary>
            /// Exposes the inherited _DtmBase so PVVariablesPrint can be built on the device part.
            /// </summary>
            public DeviceDTMBase DtmBase { get { return _DtmBase; } }
        }

        readonly TestPackage.AuditingFrame _Frame = new TestPackage.AuditingFrame();
        readonly PrintingDtm _Dtm = new PrintingDtm();
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);
        readonly DTM5700FFUIDevice _Device;

        public UIDeviceTests()
        {
            Assert.True(_Dtm.SetEnvironment("FT-101", _Frame));
            _Dtm.SetCommunication(_Transmitter);
            Assert.True(_Dtm.Connect());
            // Built after Connect, since BuildUIDevice initializes the device online.
            _Device = Build();
        }

        DTM5700FFUIDevice Build()
        {
            return TestPackage.BuildUIDevice(_Dtm);
        }

        public void Dispose()
        {
            _Device.Dispose();
            _Dtm.Dispose();
        }

        ItemValueResult Read(string name)
        {
            ReadResponse response = null;
            var items = new ItemCollection();
            items.AddItems(new[] { name });
            // Returns the whole result, value and status, for the single item read.
            _Device.ReadAsync(new OperationContext(), items, r => response = r).AsyncWaitHandle.WaitOne();
            return response.ResultCollection[name];
        }

        StatusCode Write(string name, object value)
        {
            WriteResponse response = null;
            _Device.WriteAsync(new OperationContext(), new ItemValueCollection { new ItemValue(name, value) }, r => response = r).AsyncWaitHandle.WaitOne();
            // Only the item's status code is returned; each test decides what counts as good.
            return response.ResultCollection[name].StatusCode;
        }

        void ReadFeatures(params string[] names)
        {
            bool? read = null;
            var done = new ManualResetEvent(false);
            // The new WidgetController only carries the device; the callback's bool says whether
            // the feature read succeeded.
            new ReadFeatures(new WidgetController(_Device, TestPackage.Log), TestPackage.Log).VerifyFeatureRead(r => { read = r; done.Set(); }, names.ToList());
            // Up to 5 s for the callback; if it never runs, read stays null and the next assert
            // fails.
            Assert.True(done.WaitOne(5000));
            Assert.True(read);
        }

        [Fact]
        public void WritesReachTheTransmitterAndTheFrameAuditTrail()
        {
            Assert.True(StatusCode.IsGood(Write("PM_REF_TEMP", 33.25f)));
            // Dropping the device's cache makes the next Read go to the DTM instead of returning
            // the written value.
            _Device.ExpireCache();

            Assert.Equal(33.25f, Read("PM_REF_TEMP").Value);
            Assert.Equal(33.25f, _Device.GetOrCreateVariable("PM_REF_TEMP").Value);
            // Single: the one write yields exactly one audit entry, and that entry names the item.
            Assert.Contains("name=\"PM_REF_TEMP\"", _Frame.Audit.Single());
        }

        [Fact]
        public void LaunchMethodShowsTheMethodOnlyWhileTheDtmIsOnline()
        {
            var shown = new List<string>();
            _Device.ShowMethodOverlay += shown.Add;
            _Device.LaunchMethod("AutoZeroMethod");
            // After Disconnect, the second launch must raise no ShowMethodOverlay.
            _Dtm.Disconnect();
            _Device.LaunchMethod("ZeroVerificationMethod");

            Assert.Equal(new[] { "AutoZeroMethod" }, shown);
        }

        [Fact]
        public void ChangeCounterMapIsKeptByTheBusinessObject()
        {
            // The first device stops polling, so no read of the old value is in flight.
            _Device.Dispose();
            Thread.Sleep(500);
            // The new revision is set only after the first device is gone, so only the second
            // device sees 7.
            _Transmitter.SetValue("RB_ST_REV", "7");
            _Dtm.ExpireCache();
            DTM5700FFUIDevice device = Build();
            var watch = (DeviceDataSubscription)device.GetSubscription("ConfigChangeManager");
            // Up to 20 s (2000 × 10 ms) for the ConfigChangeManager subscription's first update.
            for (int i = 0; i < 2000 && !watch.UpdatedOnce; i++) Thread.Sleep(10);
            // The manager takes the values in the handler that runs right after.
            Thread.Sleep(1000);
            device.Dispose();

            // The map is read from the business object after the device is disposed, so it must
            // outlive the UI device.
            string map = _Dtm.GetDTMData("ChangeCounterMap", null);
            Assert.Contains("RB_ST_REV", map);
            Assert.Contains("7", map);
        }

        [Fact]
        public void FeaturesAnswerBlockModesAndLicencesFromTheTransmitter()
        {
            // 128 is written to the target; after the feature read, the asserts expect out of
            // service true and auto false.
            Assert.Equal(StatusCode.Good, Write("measurementTB_mode_blk_target", 128));
            ReadFeatures("IsMeasurementTBOOS", "IsAPIFeatureLicensed", "IsAPIEnabled");

            // Compared through ToString, so the type of the value read does not matter.
            Assert.Equal("128", Read("MeasurementBlkModeStatus").Value.ToString());
            Assert.True(_Device.IsFeatureEnabled("IsMeasurementTBOOS"));
            Assert.False(_Device.IsFeatureEnabled("IsMeasurementTBAUTO"));
            Assert.False(_Device.IsFeatureEnabled("IsAPIFeatureLicensed"));
            Assert.False(_Device.IsFeatureEnabled("IsAPIEnabled"));
        }

        [Fact]
        public void LicenceBitOfEitherCodeLicensesItsFeatureOnly()
        {
            // With 24 in the licence item, the asserts expect the API and CM features licensed and
            // meter verification not.
            _Transmitter.SetValue("tb_DEVICE_TEMP_LICENSE", "24");
            ReadFeatures("IsAPIFeatureLicensed");

            Assert.True(_Device.IsFeatureEnabled("IsAPIFeatureLicensed"));
            Assert.True(_Device.IsFeatureEnabled("IsCMFeatureLicensed"));
            Assert.False(_Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed"));
        }

        [Fact]
        public void FeatureNoClassAnswersIsNotEnabledAndFailsTheFeatureRead()
        {
            bool? read = null;
            new ReadFeatures(new WidgetController(_Device, TestPackage.Log), TestPackage.Log).VerifyFeatureRead(r => read = r, new List<string> { "IsWarpDriveEnabled" });

            // Checked right after the call, with no wait, for a feature that has no class.
            Assert.False(read);
            Assert.False(_Device.IsFeatureEnabled("IsWarpDriveEnabled"));
        }

        [Fact]
        public void DynamicPrecisionFollowsThePrecisionVariable()
        {
            // Set before the formatter initializes, so it reads 2 decimals.
            _Transmitter.SetValue("MFLOW_DECIMALS", "2");
            var definition = (Formatters.FormatterDefinition)_Device.FDADeviceConfiguration.GetSection("formatterSection").GetElement("MassFlowPrecision");
            var formatter = new DynamicPrecisionFormatter(_Device, definition, TestPackage.Log);
            var ready = new ManualResetEvent(false);
            formatter.FormatterInitialized += (s, e) => ready.Set();
            formatter.InitializeFormatter();
            // Waits up to 5 s for FormatterInitialized before formatting.
            Assert.True(ready.WaitOne(5000));

            // With the precision variable named, 12.3456 expects 2 decimals, 12.35; with an empty
            // name it comes back in plain ToString form.
            Assert.Equal(12.35f.ToString("0.00"), formatter.Format(12.3456f, "MFLOW_DECIMALS"));
            Assert.Equal(12.3456f.ToString(), formatter.Format(12.3456f, ""));
        }

        [Fact]
        public void DateTimeValidatorRefusesTextThatIsNoDate()
        {
            var validator = new DateTimeValidator(_Device, TestPackage.Log);
            // The valid case is the current culture's date text; the invalid one has month 31,
            // hour 25 and minute 61.
            Assert.True(validator.isValid(new DateTime(2026, 12, 13).ToString()));
            Assert.False(validator.isValid("31/31/2026 25:61"));
        }

        string Print(string name)
        {
            // Built on the DTM's device part, which is why the test expires the DTM's cache after
            // changing the unit.
            var print = new PVVariablesPrint(name, _Dtm.DtmBase, TestPackage.Log);
            var done = new ManualResetEvent(false);
            print.Read(status => done.Set());
            Assert.True(done.WaitOne(5000));
            // Value and unit joined by one space: 1.5 and kg/s give "1.5 kg/s".
            return print.Value + " " + print.Unit;
        }

        [Fact]
        public void PrintShowsTheUnitTextOrTheSpecialUnit()
        {
            _Transmitter.SetValue("MFLOW", "1.5");
            _Transmitter.SetValue("MFLOW_UNIT", "1322");
            Assert.Equal("1.5 kg/s", Print("MFLOW"));

            // With unit 253, MFLOW prints its unit as Special, while MFLOW_LOW_CUTOFF is expected
            // with the special unit text.
            _Transmitter.SetValue("MFLOW_UNIT", "253");
            _Transmitter.SetValue("MFLOW_SPECIAL_UNIT_STR", "lb/day");
            _Dtm.ExpireCache();
            Assert.Equal("1.5 Special", Print("MFLOW"));
            Assert.Equal("0 lb/day", Print("MFLOW_LOW_CUTOFF"));
        }

        [Fact]
        public void VariablesTakeTheirClassAndEnumerationFromTheDeviceConfiguration()
        {
            var unit = _Device.GetOrCreateVariable("MFLOW_UNIT") as UnitVariable;
            // Built directly rather than through GetOrCreateVariable; its Enumeration stays null
            // after Initialize.
            var plain = new EnumVariable("MFLOW", _Device);
            plain.Initialize();

            Assert.Same(_Device.GetEnumeration("MassFlowUnitEnum"), unit.Enumeration);
            Assert.Null(plain.Enumeration);
        }

        [Fact]
        public void IntervalSubscriptionReadsRepeatedlyAndStoresValues()
        {
            _Transmitter.SetValue("PM_REF_TEMP", "4.5");
            // Interval 10, so three events can come within the loop's 3 s (300 × 10 ms).
            var subscription = new DeviceDataIntervalSubscription("poll", _Device, "session") { SubscriptionInterval = 10 };
            subscription.AddItem(new Item("PM_REF_TEMP"));
            int events = 0;
            // Interlocked because the events are raised on another thread while the loop reads the
            // count.
            subscription.DeviceSubscriptionEvent += (s, e) => Interlocked.Increment(ref events);

            subscription.Subscribe();
            for (int i = 0; i < 300 && events < 3; i++) Thread.Sleep(10);
            subscription.Unsubscribe();

            Assert.True(events >= 3);
            // The polled value is stored in the device's variable as the float 4.5.
            Assert.Equal(4.5f, _Device.GetOrCreateVariable("PM_REF_TEMP").Value);
        }

        [Fact]
        public void SpecialUnitItemShowsTheSpecialUnitTextElseTheUnitsName()
        {
            var widget = new WidgetController(_Device, TestPackage.Log);
            Controls.DataItem unit = widget.GetOrCreateBindableDataItem("MFLOW_UNIT");
            // The unit item is created as a BindableSpecialUnitDataItem, the class whose text the
            // asserts below check.
            Assert.IsType<Controls.BindableSpecialUnitDataItem>(unit);

            // SetDeviceValue alone sets the text, with no read from the transmitter.
            unit.SetDeviceValue(1322);
            Assert.Equal("kg/s", unit.Text);

            // The special text is taken from the device's variable, so it is set before 253 is
            // applied.
            _Device.GetOrCreateVariable("MFLOW_SPECIAL_UNIT_STR").Value = "lb/day";
            unit.SetDeviceValue(253);
            Assert.Equal("lb/day", unit.Text);
        }
    }
}
