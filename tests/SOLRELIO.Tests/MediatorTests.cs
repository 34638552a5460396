/*
 * Attaches widget controllers to widget definitions from the UI device's configuration. It then
 * checks that their mediators enable items, choose enumerations and convert values as the
 * transmitter's data changes. Each test gets a newly connected Device5700FFDTM on an FFTransmitter
 * loaded from FFConfiguration.xml, with a UI device built on it. Open creates the controller and
 * the bindable items of every included control; Subscribe then starts the reads the mediators
 * react to. Writes go through the UI device, and WaitFor polls because updates arrive on other
 * threads.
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
using SOLRELIO.DTM;
using SOLRELIO.DTM5700FF;
using SOLRELIO.UI;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>
    /// The widget mediators whose logic runs on data items, attached as the program attaches them:
    /// a widget controller on the widget's definition from the package's UI configuration, its
    /// items those its controls show, subscribed against the transmitter stand-in. Not here: the
    /// ClockWidget (its DateTimeFormatMediator casts to TextControl when the widget activates), the
    /// totalizer and inventory labels (SetDynamicLabel casts to TextControl for every name read) and
    /// the mediators that show and hide layouts: each reaches a WPF type.
    /// </summary>
    public class MediatorTests : IDisposable
    {
        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);
        readonly DTM5700FFUIDevice _Device;
        /// <summary>
        /// Set by Open so Dispose can deactivate it; only the last opened controller is kept.
        /// </summary>
        WidgetController _Controller;

        public MediatorTests()
        {
            // Order: environment, then communication, then Connect; the UI device is built only
            // once the DTM is online.
            Assert.True(_Dtm.SetEnvironment("FT-101", new TestPackage.PlainFrame()));
            _Dtm.SetCommunication(_Transmitter);
            Assert.True(_Dtm.Connect());
            _Device = TestPackage.BuildUIDevice(_Dtm);
        }

        public void Dispose()
        {
            // Null when the test never opened a widget.
            if (_Controller != null)
            {
                _Controller.Deactivate();
            }
            _Device.Dispose();
            _Dtm.Dispose();
        }

        /// <summary>The widget's controller with its mediators and the items of its controls (those its features include).</summary>
        WidgetController Open(string widget)
        {
            var definition = (WidgetDefinition)_Device.UIConfiguration.GetWidgetDefinition(widget);
            _Controller = new WidgetController(_Device, TestPackage.Log) { Name = widget, Definition = definition };
            _Controller.Initialize();
            // Creates the data items the widget's view would bind, so the mediators find them;
            // controls with no DataItem are skipped.
            foreach (ControlDefinition control in Controls(definition).Where(c => !string.IsNullOrEmpty(c.DataItem)))
            {
                Assert.NotNull(_Controller.GetOrCreateBindableDataItem(control.DataItem));
            }
            return _Controller;
        }

        IEnumerable<ControlDefinition> Controls(ControlDefinition parent)
        {
            // Walks the control tree depth first, each control before its children; a control
            // whose IncludeIf the device's features do not match is dropped with its whole
            // subtree.
            return parent.Children.OfType<ControlDefinition>()
                .Where(c => string.IsNullOrEmpty(c.IncludeIf) || _Device.IsFeatureSetMatch(c.IncludeIf))
                .SelectMany(c => new[] { c }.Concat(Controls(c)));
        }

        void Write(string name, object value)
        {
            // Blocks until the write completes and ignores the result, so a refused write shows up
            // only as a failing WaitFor.
            _Device.WriteAsync(new OperationContext(), new ItemValueCollection { new ItemValue(name, value) }, r => { }).AsyncWaitHandle.WaitOne();
        }

        static void WaitFor(Func<bool> condition)
        {
            // Polls for up to about five seconds (500 × 10 ms), then asserts once more so a
            // success on the last round still passes.
            for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(10);
            Assert.True(condition());
        }

        [Fact]
        public void AlertSimulationEnablesFdSimulateWhileEitherSimulationSwitchIsOne()
        {
            WidgetController controller = Open("AlertSimulationWidget");
            DataItem fdSimulate = controller.GetItem("FD_SIMULATE");
            controller.Subscribe();
            // Waits for the first device value so that Enabled reflects what was read, not the
            // item's initial state.
            WaitFor(() => fdSimulate.DeviceValue != null && !fdSimulate.Enabled);

            // One simulation switch at 1 is enough for FD_SIMULATE to become enabled.
            Write("LDO_FF_SIMULATE", (byte)1);
            WaitFor(() => fdSimulate.Enabled);
        }

        [Theory]
        [InlineData("CharacterizationWidget", "measurementTB_mode_blk_target", "K1", "SENSOR_CODE_MEASURE")]
        [InlineData("MeasurementWidget", "measurementTB_mode_blk_target", "FLOW_DAMPING", "SLUG_TIME")]
        public void EnableDisableControlsEnablesTheItemsOnlyWhileTheTargetModeIsOutOfService(string widget, string target, string followed, string kept)
        {
            WidgetController controller = Open(widget);
            DataItem item = controller.GetItem(followed);
            controller.Subscribe();
            WaitFor(() => item.DeviceValue != null && !item.Enabled);
            // kept is an item on the same widget that the mediator leaves enabled while the
            // followed one is disabled.
            if (kept != null)
            {
                Assert.True(controller.GetItem(kept).Enabled);
            }

            // 128 written to the target mode is the value under which the followed item must
            // become enabled.
            Write(target, (byte)128);
            WaitFor(() => item.Enabled);
        }

        [Theory]
        [InlineData(0, 0, "ApmPaoActionEnum2")]
        [InlineData(1, 1, "ApmPaoActionEnum2")]
        [InlineData(1, 0, "ApmPaoActionEnum")]
        [InlineData(2, 1, "ApmPaoActionEnum")]
        public void NetOilActionOffersTheSecondActionListForProductionTypeZeroOrOneWithWatercut(byte productionType, byte watercut, string offered)
        {
            // Both values are written before the widget opens, so the mediator sees them on its
            // first read.
            Write("PAO_PRODUCTION_TYPE", productionType);
            Write("EN_EXTR_WATERCUT", watercut);
            WidgetController controller = Open("NetOilWidget");
            var action = (EnumDataItem)controller.GetItem("PAO_ACTION");
            controller.Subscribe();
            WaitFor(() => action.DeviceValue != null);
            // Gives the mediator time to replace the enumeration after the first value arrives.
            Thread.Sleep(100);

            // The offered list is compared by item names, in order, with the enumeration the
            // theory row names.
            Assert.Equal(_Device.GetEnumeration(offered).Children.OfType<EnumItemDefinition>().Select(e => e.Name), action.Enumeration.Select(e => e.Name));
            // Swapping the enumeration must not leave the item hot.
            Assert.False(action.IsHot);
        }

        [Fact]
        public void UncertaintyLimitShowsPercentAndWritesTheFraction()
        {
            WidgetController controller = Open("MeterVerificationWidget");
            DataItem limit = controller.GetItem("FRF_STIFFNESS_LIMIT");
            controller.Subscribe();
            // The item is expected to show about 4, in percent; the tolerance allows for float
            // rounding.
            WaitFor(() => limit.Value != null && Math.Abs(Convert.ToDouble(limit.Value) - 4) < 1e-4);
            controller.Deactivate();

            // 5.0 shown as percent is expected in the transmitter as 5 / 100 = 0.05, read back
            // with both caches dropped.
            controller.SetValue("FRF_STIFFNESS_LIMIT", 5.0);
            controller.WriteHotItemsAsync(Priorities.High, r => { }).AsyncWaitHandle.WaitOne();
            Assert.Equal(0.05, Convert.ToDouble(TestPackage.DeviceValue(_Device, _Dtm, "FRF_STIFFNESS_LIMIT")), 4);
        }
    }
}
