/*
 * Tests the 5700 FF DTM's user-interface layer against an FFTransmitter built from
 * FFConfiguration.xml. xUnit creates a new instance for every fact, so each test gets its own DTM,
 * already connected by the constructor, and Dispose releases it afterwards. The configuration
 * tests load UIConfiguration.xml directly and walk its menu and widget sections. The controller
 * tests follow one sequence: build a UI device, register bindable items, subscribe, poll until
 * values arrive, deactivate, then assert. The remaining tests query the DTM for view definitions
 * by function call and check the ActiveX control's release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DeviceRegister;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.DTM;
using SOLRELIO.DTM5700FF;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>The user interface's logic: its configuration, the alert widget's controller, the views a function call opens and the control's release.</summary>
    public class UITests : IDisposable
    {
        /// <summary>
        /// The DTM and the transmitter it talks to; both are per-test because xUnit builds a new
        /// instance for each fact.
        /// </summary>
        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);

        /// <summary>
        /// Environment, communication and connection are set up in that order, and the two boolean
        /// steps are asserted so a failed setup stops the test here.
        /// </summary>
        public UITests()
        {
            Assert.True(_Dtm.SetEnvironment("FT-101", new TestPackage.PlainFrame()));
            _Dtm.SetCommunication(_Transmitter);
            Assert.True(_Dtm.Connect());
        }

        /// <summary>
        /// xUnit calls this after every fact, so each test's DTM is released before the next one is
        /// built.
        /// </summary>
        public void Dispose()
        {
            _Dtm.Dispose();
        }

        DTM5700FFUIDevice Build()
        {
            return TestPackage.BuildUIDevice(_Dtm);
        }

        [Fact]
        public void MainMenuEntriesNameTheWidgetsOfTheViews()
        {
            var ui = new UIConfiguration(new TypeLoader(TestPackage.Package, TestPackage.Log), TestPackage.Log);
            Assert.True(ui.Load("UIConfiguration.xml"));

            // Only the first four top-level menu entries are checked, in their configured order.
            var entries = ui.GetMenuGroupDefinition().Children.OfType<ControlDefinition>().Take(4).ToList();
            Assert.Equal(new[] { "OverviewWidget", "ConfigurationWidget", "AlertsWidget", "AboutView" }, entries.Select(e => e.Name));
            Assert.All(entries, e => Assert.IsAssignableFrom<WidgetDefinition>(ui.GetWidgetDefinition(e.Name)));
            var alerts = (AlertWidgetDefinition)ui.GetWidgetDefinition("AlertsWidget");
            Assert.Equal(new[] { "ALERT_FAILED", "ALERT_CHECK", "ALERT_OFFSPEC", "ALERT_MAINTENANCE" },
                alerts.View.Children.OfType<AlertGroupDefinition>().SelectMany(g => g.Children.OfType<AlertDefinition>()).Select(a => a.Name));
            // Drills from the overview widget through its layout to the gauge; the property name
            // GuageType is spelled as the library declares it.
            Assert.Equal("Static", ((GaugeControlDefinition)((LayoutDefinition)ui.GetWidgetDefinition("OverviewWidget").GetElement("OverviewLayout")).GetElement("MassFlowGauge")).GuageType);
        }

        [Fact]
        public void MainMenuReachesEveryMethodAndMediatorWidget()
        {
            var ui = new UIConfiguration(new TypeLoader(TestPackage.Package, TestPackage.Log), TestPackage.Log);
            Assert.True(ui.Load("UIConfiguration.xml"));
            // The lambda is declared as null first so its body can call itself; it flattens the
            // menu tree depth-first, yielding each entry before its children.
            Func<IConfigurationElement, IEnumerable<ControlDefinition>> entries = null;
            entries = parent => parent.Children.OfType<ControlDefinition>().SelectMany(e => new[] { e }.Concat(entries(e)));
            var named = entries(ui.GetMenuGroupDefinition()).Select(e => e.Name).ToList();
            var widgets = ui.GetSection("widgetSection").Children.OfType<WidgetDefinition>().ToList();

            // Counts are exact: 102 method widgets, and 16 widgets that contain at least one
            // mediator.
            Assert.Equal(102, widgets.OfType<MethodWidgetDefinition>().Count());
            Assert.Equal(16, widgets.Count(w => w.Children.OfType<MediatorDefinition>().Any()));
            // Except leaves the names of method or mediator widgets that no menu entry reaches, so
            // an empty result means every one is reachable.
            Assert.Empty(widgets.Where(w => w is MethodWidgetDefinition || w.Children.OfType<MediatorDefinition>().Any()).Select(w => w.Name).Except(named));
        }

        [Fact]
        public void AlertControllerReadsTheAlertBitsOfTheTransmitter()
        {
            using (DTM5700FFUIDevice device = Build())
            {
                // Sets two of the four alert bits and blocks on the async handle until the write
                // completes; expiring the cache afterwards keeps the subscription from reporting
                // values held from before the write.
                device.WriteAsync(new OperationContext(), new ItemValueCollection { new ItemValue("ALERT_FAILED", true), new ItemValue("ALERT_OFFSPEC", true) }, r => { }).AsyncWaitHandle.WaitOne();
                device.ExpireCache();
                var controller = new AlertWidgetController(device, TestPackage.Log) { Name = "AlertsWidget" };
                string[] names = { "ALERT_FAILED", "ALERT_CHECK", "ALERT_OFFSPEC", "ALERT_MAINTENANCE" };
                foreach (string name in names)
                {
                    Assert.NotNull(controller.GetOrCreateBindableDataItem(name));
                }
                controller.Subscribe();
                // Polls at most 500 times at 10 ms, about five seconds, stopping once all four
                // items have a device value. On timeout, the ToString call below throws on the
                // null value.
                for (int i = 0; i < 500 && names.Any(n => controller.GetItem(n).DeviceValue == null); i++) Thread.Sleep(10);
                controller.Deactivate();

                // Expected order follows names: FAILED and OFFSPEC were written true, CHECK and
                // MAINTENANCE stay false.
                Assert.Equal(new[] { "True", "False", "True", "False" }, names.Select(n => controller.GetItem(n).DeviceValue.ToString()));
            }
        }

        [Fact]
        public void ConfigurationPageApplyWritesItsValidEntriesAndCancelBringsTheDeviceValueBack()
        {
            using (DTM5700FFUIDevice device = Build())
            {
                var controller = new WidgetController(device, TestPackage.Log) { Name = "ConfigurationWidget", Definition = (WidgetDefinition)device.UIConfiguration.GetWidgetDefinition("ConfigurationWidget") };
                DataItem temperature = controller.GetOrCreateBindableDataItem("PM_REF_TEMP");
                DataItem factor = controller.GetOrCreateBindableDataItem("FO_FLOW_FAC");
                controller.Subscribe();
                for (int i = 0; i < 500 && (temperature.DeviceValue == null || factor.DeviceValue == null); i++) Thread.Sleep(10);

                // An edit to "30" followed by ClearAllHotItems drops the pending entry, so the
                // value returns to the device's 20 as a float and the controller is no longer
                // dirty.
                temperature.Value = "30";
                controller.ClearAllHotItems();
                Assert.Equal(20f, temperature.Value);
                Assert.False(controller.IsDirty);

                // One valid entry and one that cannot be parsed; the write sends only the valid
                // one.
                temperature.Value = "21.5";
                factor.Value = "abc";
                controller.WriteHotItemsAsync(Priorities.Normal, r => { }).AsyncWaitHandle.WaitOne();
                controller.Deactivate();

                // The transmitter now holds 21.5, while the factor keeps its prior 1 and stays
                // hot, since "abc" was never written.
                Assert.Equal(21.5f, Convert.ToSingle(TestPackage.DeviceValue(device, _Dtm, "PM_REF_TEMP")));
                Assert.Equal(1f, TestPackage.DeviceValue(device, _Dtm, "FO_FLOW_FAC"));
                Assert.True(factor.IsHot);
            }
        }

        [Fact]
        public void AboutViewShowsTheSoftwareRevisionAsItsFormatterWritesIt()
        {
            // The raw revision "205" is set on the transmitter and the DTM cache expired, so the
            // device built next reads it rather than a cached value.
            _Transmitter.SetValue("TRANSMITTER_SW_REV", "205");
            _Dtm.ExpireCache();
            using (DTM5700FFUIDevice device = Build())
            {
                var controller = new WidgetController(device, TestPackage.Log) { Name = "AboutView" };
                Controls.DataItem revision = controller.GetOrCreateBindableDataItem("TRANSMITTER_SW_REV");
                controller.Subscribe();
                for (int i = 0; i < 500 && revision.DeviceValue == null; i++) Thread.Sleep(10);
                controller.Deactivate();

                // The formatter renders the raw 205 as "2.05".
                Assert.Equal("2.05", revision.Text);
            }
        }

        [Fact]
        public void ConfigurationPageShowsTheAlertConfirmationTimeInSeconds()
        {
            using (DTM5700FFUIDevice device = Build())
            {
                var controller = new WidgetController(device, TestPackage.Log) { Name = "ConfigurationWidget" };
                DataItem confirmTime = controller.GetOrCreateBindableDataItem("CONFIRM_TIME");
                controller.Subscribe();
                for (int i = 0; i < 500 && confirmTime.DeviceValue == null; i++) Thread.Sleep(10);
                controller.Deactivate();

                // The configured confirmation time reads back as the text "20".
                Assert.Equal("20", confirmTime.Text);
            }
        }

        [Fact]
        public void TotalizerUnitShowsTheSpecialUnitTextOfItsMassFlowSource()
        {
            // Unit code 253 selects the special unit, whose text is set to "lb"; the cache is
            // expired so both values are read fresh.
            _Transmitter.SetValue("CFG_TOT1_UNIT", "253");
            _Transmitter.SetValue("MFLOW_TOTINV_SPL_UNIT_STR", "lb");
            _Dtm.ExpireCache();
            using (DTM5700FFUIDevice device = Build())
            {
                var controller = new WidgetController(device, TestPackage.Log) { Name = "TotalizersWidget" };
                // The unit item is found through the Unit name in TOT1_VALUE's definition. The
                // source and special-unit-string items are registered before Subscribe as well.
                DataItem unit = controller.GetOrCreateBindableDataItem(controller.GetOrCreateBindableDataItem("TOT1_VALUE").Definition.Unit);
                controller.GetOrCreateBindableDataItem("CFG_TOT1_SRC");
                controller.GetOrCreateBindableDataItem("MFLOW_TOTINV_SPL_UNIT_STR");
                controller.Subscribe();
                for (int i = 0; i < 500 && unit.DeviceValue == null; i++) Thread.Sleep(10);
                controller.Deactivate();

                Assert.Equal("lb", unit.Text);
            }
        }

        [Fact]
        public void MAOutputSourceUnitIsTheUnitOfTheSelectedProcessVariable()
        {
            using (DTM5700FFUIDevice device = Build())
            {
                var controller = new WidgetController(device, TestPackage.Log) { Name = "ChannelBWidget" };
                DataItem unit = controller.GetOrCreateBindableDataItem(controller.GetOrCreateBindableDataItem("MAO_SRC_VAR").Definition.Unit);
                controller.Subscribe();
                // The loop waits on the unit text itself reaching "g/s", about five seconds at
                // most, rather than on a device value.
                for (int i = 0; i < 500 && unit.Text != "g/s"; i++) Thread.Sleep(10);
                controller.Deactivate();

                Assert.Equal("g/s", unit.Text);
            }
        }

        [Fact]
        public void FunctionCallNamesTheViewTheBusinessObjectDescribes()
        {
            // GetDTMData takes an FDT function-call document and returns serialized view data,
            // which is deserialized here for fdtAbout and fdtOnlineParameterize.
            var about = (ActiveXViewDefinition)Serializer<ActiveXViewDefinition>.Deserialize(_Dtm.GetDTMData("ActiveXViewDefinition", "<FDT><FunctionCall applicationId=\"fdtAbout\" /></FDT>"));
            var parameterize = (ActiveXViewDefinition)Serializer<ActiveXViewDefinition>.Deserialize(_Dtm.GetDTMData("ActiveXViewDefinition", "<FDT><FunctionCall applicationId=\"fdtOnlineParameterize\" /></FDT>"));

            Assert.Equal("About", about.ApplicationID);
            Assert.Equal("Parameterize", parameterize.ApplicationID);
            Assert.Equal(OperationMode.Online, parameterize.Mode);
            Assert.Equal("MainMenuGroup", parameterize.Menu);
            // Input that is not a function-call document yields null rather than a definition.
            Assert.Null(_Dtm.GetDTMData("ActiveXViewDefinition", "no call"));
        }

        [Fact]
        public void ReleaseIsRefusedWhenTheFrameTakesNoEvents()
        {
            using (var control = new DTM5700FFActiveXControl())
            {
                // The control is created before Init, which binds it to the About function call
                // and this test's DTM.
                control.CreateControl();
                Assert.True(control.Init("ui-1", "<FDT><FunctionCall applicationId=\"fdtAbout\" /></FDT>", _Dtm));

                // Per the test's name, release is refused because the frame set up in the
                // constructor takes no events.
                Assert.False(control.PrepareToRelease());
            }
        }
    }
}
