/*
 * Runs the calibration methods end to end: each test seeds the transmitter, launches a method by
 * name through MethodWizard, steps through its pages with Next or Drive, and reads the resulting
 * parameters back from the device. The constructor connects the DTM before any test runs. The UI
 * device is built lazily on the first Launch or Read, so a test can set transmitter values first.
 * Every wait polls every 50 ms and fails with an assertion naming what it awaited once its time
 * limit passes. BlockInAuto puts the measurement block in Auto (8), so tests can check that the
 * methods take it to 128 and back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Controls;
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
    /// The zero, factory restore, density and temperature calibration methods, each
    /// launched by name as the UI device does and driven with Next against the transmitter stand-in.
    /// </summary>
    public class CalibrationMethodTests : IDisposable
    {
        /// <summary>
        /// These are the measurement block's target and actual mode parameters, written by
        /// BlockInAuto and read back by the out-of-service tests.
        /// </summary>
        const string Target = "measurementTB_mode_blk_target";
        const string Actual = "measurement_tb_mode_blk_actual";
        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own transmitter
        /// loaded from FFConfiguration.xml.
        /// </summary>
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);
        /// <summary>
        /// This stays null until Device is first called, and Dispose releases it only if it was
        /// built.
        /// </summary>
        DTM5700FFUIDevice _Device;

        public CalibrationMethodTests()
        {
            // SetEnvironment and SetCommunication come before Connect. Each step is asserted, so a
            // setup failure stops the test here.
            Assert.True(_Dtm.SetEnvironment("FT-101", new TestPackage.PlainFrame()));
            _Dtm.SetCommunication(_Transmitter);
            Assert.True(_Dtm.Connect());
        }

        public void Dispose()
        {
            if (_Device != null)
            {
                _Device.Dispose();
            }
            // The DTM is disposed after the UI device that was built from it.
            _Dtm.Dispose();
        }

        /// <summary>The UI device, built after the test has set the transmitter up.</summary>
        DTM5700FFUIDevice Device()
        {
            // Later calls return the same device, so every Launch in a test shares one UI device
            // and whatever it read when it was created.
            if (_Device != null)
            {
                return _Device;
            }
            _Device = TestPackage.BuildUIDevice(_Dtm);
            return _Device;
        }

        void BlockInAuto()
        {
            // Both target and actual are set, then the cache is expired so the DTM reads Auto
            // rather than a value it held from connecting.
            _Transmitter.SetValue(Target, "8");
            _Transmitter.SetValue(Actual, "8");
            _Dtm.ExpireCache();
        }

        /// <summary>What the transmitter holds, read past the DTM's data set.</summary>
        object Read(string name)
        {
            // Read goes through Device, so calling Read before Launch builds the UI device at that
            // point.
            return TestPackage.DeviceValue(Device(), _Dtm, name);
        }

        static void WaitFor(Func<bool> condition, string what, int milliseconds = 30000)
        {
            var watch = Stopwatch.StartNew();
            // The condition is checked before the clock, so a condition that is already true
            // returns at once. A condition that never holds fails the assertion after the limit,
            // 30000 ms by default.
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }

        MethodWizard Launch(string method)
        {
            MethodWizard wizard = MethodWizard.Create(Device(), method, TestPackage.Log);
            Assert.NotNull(wizard);
            wizard.Start();
            // Start returns before the first page exists, so Launch waits until CurrentPage is
            // set.
            WaitFor(() => wizard.CurrentPage != null, method + "'s first page");
            return wizard;
        }

        /// <summary>Presses Next on the page of this name and waits for the page that follows (or the end).</summary>
        static void Next(MethodWizard wizard, string pageName, int milliseconds = 30000)
        {
            // Next first waits for the named page, so a wrong page name times out instead of
            // pressing Next on another page.
            WaitFor(() => wizard.CurrentPage != null && wizard.CurrentPage.Name == pageName, pageName, milliseconds);
            MethodPage page = wizard.CurrentPage;
            wizard.Next();
            // The page is captured before Next, and the wait ends when the wizard either finishes
            // or shows a page other than the captured one.
            WaitFor(() => wizard.IsFinished || wizard.CurrentPage != page, "the page after " + pageName, milliseconds);
        }

        /// <summary>Presses Next through these pages in order; the last one ends the method.</summary>
        static void Drive(MethodWizard wizard, params string[] pages)
        {
            foreach (string page in pages)
            {
                Next(wizard, page);
            }
            // Drive fails unless the last listed page ended the method, so every page up to and
            // including MethodCompletePage must be listed.
            Assert.True(wizard.IsFinished);
        }

        [Fact]
        public void AutoZeroWritesTheZeroTimeStartsTheZeroAndShowsItsResult()
        {
            MethodWizard wizard = Launch("AutoZeroMethod");

            Assert.Equal("EnterZeroTimePage", wizard.CurrentPage.Name);
            // ZERO_TIME is set before the first page's Next so that 20 is written, and the device
            // later reads it back.
            wizard.Controller.SetValue("ZERO_TIME", "20");
            Next(wizard, "EnterZeroTimePage");
            Next(wizard, "ZeroCalibrationPage");
            // The test waits for the button state to become Back, then reads the offset text while
            // the wizard is still on the status page.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Back, "the zero's result");
            // The expected text is matched exactly, including its five decimals and its unit.
            Assert.Equal("Zero Offset : 0.50000 µs", ((StaticTextBlock)wizard.Controller.GetControl("ZeroOffsetText")).Text);
            Drive(wizard, "ZeroCalibrationStatusPage", "MethodCompletePage");

            Assert.Equal(20, Convert.ToInt32(Read("ZERO_TIME")));
            Assert.Equal(1, Convert.ToInt32(Read("ZERO_CAL")));
        }

        [Fact]
        public void ZeroVerificationStartsTheCheckAndShowsTheDevicesVerdict()
        {
            MethodWizard wizard = Launch("ZeroVerificationMethod");

            // The start page gets a shorter limit of 15000 ms.
            Next(wizard, "StartVerificationPage", 15000);
            // The verdict text is read once the button state becomes Next.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "the verdict");
            Assert.Equal("Zero verification passed.", ((StaticTextBlock)wizard.Controller.GetControl("ZeroVerificationStatus")).Text);
            Drive(wizard, "ZeroVerificationResultPage", "MethodCompletePage");

            Assert.Equal(1, Convert.ToInt32(Read("VERIFY_ZERO")));
        }

        /// <summary>
        /// Both rows follow the same three-page path. They differ only in the page names and in the
        /// command parameter that must read 1 afterwards.
        /// </summary>
        [Theory]
        [InlineData("RestorePreviousZeroMethod", "PreviousZeroPage", "PreviousZeroRestoredPage", "ZERO_RESTORE_PREVIOUS")]
        [InlineData("RestoreFactoryZeroMethod", "RestoreFactoryZeroPage", "FactoryZeroRestoredPage", "ZERO_RESTORE_FACTORY")]
        public void RestoringAZeroWritesItsCommand(string method, string page, string restoredPage, string command)
        {
            Drive(Launch(method), page, restoredPage, "MethodCompletePage");

            Assert.Equal(1, Convert.ToInt32(Read(command)));
        }

        [Fact]
        public void RestoreFactoryConfigurationWritesItsCommandOnYes()
        {
            MethodWizard wizard = Launch("RestoreFactoryConfigurationMethod");

            // btn_Yes is set before the first page's Next, and the command is checked only after
            // MethodCompletePage ends the method.
            wizard.Controller.SetValue("btn_Yes", "True");
            Drive(wizard, "RestoreFactoryConfig", "RestoreConfigCompletePage", "MethodCompletePage");

            Assert.Equal(1, Convert.ToInt32(Read("FACTORY_CONFIG_RESTORE")));
        }

        [Fact]
        public void TemperatureCalibrationWritesTheOffsetAndTheSlope()
        {
            MethodWizard wizard = Launch("TemperatureCalibrationMethod");

            // The offset is set as a short and the slope as a float. The device reads them back as
            // 3 and 1.25 after the method ends.
            wizard.Controller.SetValue("TEMP_CAL_OFFSET", (short)3);
            Next(wizard, "TemperatureOffsetPage");
            wizard.Controller.SetValue("TEMP_CAL_SLOPE", 1.25f);
            Drive(wizard, "TemperatureSlopePage", "MethodCompletePage");

            Assert.Equal(3, Convert.ToInt32(Read("TEMP_CAL_OFFSET")));
            Assert.Equal(1.25f, Convert.ToSingle(Read("TEMP_CAL_SLOPE")));
        }

        [Fact]
        public void TemperatureOffsetThatIsNoWholeNumberTakesTheBadStatusPageAndIsNotWritten()
        {
            _Transmitter.SetValue("TEMP_CAL_OFFSET", "7");
            MethodWizard wizard = Launch("TemperatureCalibrationMethod");

            // A text that is no whole number sends the method to OffsetBadStatusPage and leaves
            // the device's 7 unchanged. Next on that page returns to TemperatureOffsetPage for a
            // second try.
            wizard.Controller.SetValue("TEMP_CAL_OFFSET", "abc");
            Next(wizard, "TemperatureOffsetPage");
            Assert.Equal("OffsetBadStatusPage", wizard.CurrentPage.Name);
            Assert.Equal(7, Convert.ToInt32(Read("TEMP_CAL_OFFSET")));
            Next(wizard, "OffsetBadStatusPage");
            wizard.Controller.SetValue("TEMP_CAL_OFFSET", "3");
            Next(wizard, "TemperatureOffsetPage");
            // With a valid 3 the method moves on to the slope page and has already written the
            // offset.
            Assert.Equal("TemperatureSlopePage", wizard.CurrentPage.Name);
            Assert.Equal(3, Convert.ToInt32(Read("TEMP_CAL_OFFSET")));
        }

        [Theory]
        [InlineData("DensityCalibrationPoint1Method", "SetFlowZeroPage", "D1", "LOW_DENSITY_CAL", "K1Text", "K1 = 1000.00000 ")]
        [InlineData("FlowingDensityCalibrationMethod", "VerifyFlowZeroPage", "FD_VALUE", "FLOWING_DENSITY_CAL", "FDValText", null)]
        public void DensityCalibrationWritesTheDensityAndStartsThePoint(string method, string page, string density, string command, string result, string text)
        {
            // Each row gives the method, the page whose Next starts the calibration, the density
            // parameter, the command parameter and a result control. The flowing density row
            // passes null text, so its result text is not checked.
            MethodWizard wizard = Launch(method);

            wizard.Controller.SetValue(density, 998.2f);
            // The calibration page gets 20000 ms, and the wizard must then be on
            // CalibrationStatusPage.
            Next(wizard, page, 20000);
            Assert.Equal("CalibrationStatusPage", wizard.CurrentPage.Name);
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "the calibration's result");
            if (text != null)
            {
                Assert.Equal(text, ((StaticTextBlock)wizard.Controller.GetControl(result)).Text);
            }
            Drive(wizard, "CalibrationStatusPage", "MethodCompletePage");

            // The row's density parameter reads 998.2 and its command parameter reads 1.
            Assert.Equal(998.2f, Convert.ToSingle(Read(density)));
            Assert.Equal(1, Convert.ToInt32(Read(command)));
        }

        [Fact]
        public void DensityCalibrationWithTheBlockInAutoTakesItOutOfServiceAndReturnsIt()
        {
            // With the block in Auto the method opens on EnableOOSPage, and the block reads 128
            // after that page.
            BlockInAuto();
            MethodWizard wizard = Launch("DensityCalibrationPoint1Method");

            Next(wizard, "EnableOOSPage");
            Assert.Equal(128, Convert.ToInt32(Read(Actual)));
            wizard.Controller.SetValue("D1", 998.2f);
            Next(wizard, "SetFlowZeroPage", 20000);
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "the calibration's result");
            Next(wizard, "CalibrationStatusPage");
            Drive(wizard, "MethodCompletePage");

            Assert.Equal(1, Convert.ToInt32(Read("LOW_DENSITY_CAL")));
            // Both target and actual read 8 again once the method ends.
            Assert.Equal(8, Convert.ToInt32(Read(Target)));
            Assert.Equal(8, Convert.ToInt32(Read(Actual)));
        }

        [Fact]
        public void ACalibrationTheDeviceReportsFailedLeavesTheBlockOutOfService()
        {
            BlockInAuto();
            // Setting MEA_DEV_FEA_CAL_STATUS true makes the method report a failure, which shows
            // as calibFailed 1 on the status page.
            _Transmitter.SetValue("MEA_DEV_FEA_CAL_STATUS", "True");
            MethodWizard wizard = Launch("DensityCalibrationPoint1Method");

            Next(wizard, "EnableOOSPage");
            wizard.Controller.SetValue("D1", 998.2f);
            Next(wizard, "SetFlowZeroPage", 20000);
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "the calibration's result");
            Assert.Equal(1, wizard.Controller.GetObject("calibFailed"));
            Next(wizard, "CalibrationStatusPage");
            Drive(wizard, "MethodCompletePage");

            Assert.Equal(1, Convert.ToInt32(Read("LOW_DENSITY_CAL")));
            // The command still reads 1, but the block's actual mode stays 128 after the failed
            // calibration.
            Assert.Equal(128, Convert.ToInt32(Read(Actual)));
        }

        [Fact]
        public void CancelWhileTheZeroRunsStopsItAndReturnsTheBlockToAuto()
        {
            BlockInAuto();
            // ZERO_IN_PROGRESS 1 keeps the zero reported as running, so the status page waits with
            // the Cancel button state.
            _Transmitter.SetValue("ZERO_IN_PROGRESS", "1");
            MethodWizard wizard = Launch("AutoZeroMethod");

            Next(wizard, "EnableOOSPage");
            Assert.Equal(128, Convert.ToInt32(Read(Actual)));
            wizard.Controller.SetValue("ZERO_TIME", "20");
            Next(wizard, "EnterZeroTimePage");
            Next(wizard, "ZeroCalibrationPage");
            Assert.Equal("ZeroCalibrationStatusPage", wizard.CurrentPage.Name);
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Cancel, "only Cancel while the zero runs");
            // Cancel leads to ReturnToAutoModePage. The test then waits for the Finish state,
            // which the wait describes as the block being back in Auto, and checks that the
            // CancelPage text is visible.
            wizard.Cancel();
            WaitFor(() => wizard.CurrentPage.Name == "ReturnToAutoModePage", "the abort page");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Finish, "the block back in Auto");
            Assert.True(((StaticTextBlock)wizard.Controller.GetControl("CancelPage")).Visible);
            wizard.Finish();

            // After cancelling, ZERO_CAL reads 0 and both mode parameters read 8.
            Assert.Equal(0, Convert.ToInt32(Read("ZERO_CAL")));
            Assert.Equal(8, Convert.ToInt32(Read(Target)));
            Assert.Equal(8, Convert.ToInt32(Read(Actual)));
        }
    }
}
