/*
 * Runs the device's guided methods by name through MethodWizard against an in-memory transmitter
 * and checks the values each method leaves in the device. The constructor sets the DTM's
 * environment, attaches the transmitter and connects, in that order, then builds the UI device the
 * wizards run on. Each test launches a method and, page by page, sets entries through the
 * controller's bindable items, calls Next and polls until the expected page appears, because pages
 * switch on other threads. After key steps it reads device values as doubles. The private helpers
 * chain together into shared paths: the channel C option, its frequency or discrete output, and
 * the inputs/outputs channel loop. Each test's method starts with the block in Auto, so the path
 * runs through EnableOOSPage, reads 128 in the actual mode, and ends with 8 again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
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
    /// The outputs, loop tests and simulation methods launched by name as the method widget
    /// does, driven with Next against the transmitter stand-in. Pages call back from pool threads,
    /// so the tests poll the wizard.
    /// </summary>
    public class OutputMethodTests : IDisposable
    {
        /// <summary>
        /// A fresh DTM and transmitter for each test instance; the transmitter's values written by
        /// SetValue or Store reach no other test.
        /// </summary>
        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);
        DTM5700FFUIDevice _Device;

        public OutputMethodTests()
        {
            Assert.True(_Dtm.SetEnvironment("FT-101", new TestPackage.AuditingFrame()));
            _Dtm.SetCommunication(_Transmitter);
            Assert.True(_Dtm.Connect());
            // Built only after Connect succeeds, since the wizards run against this UI device.
            _Device = TestPackage.BuildUIDevice(_Dtm);
        }

        public void Dispose()
        {
            // The UI device is disposed before the DTM it was built from.
            _Device.Dispose();
            _Dtm.Dispose();
        }

        MethodWizard Launch(string method, string firstPage)
        {
            // Create returns the wizard for a method name; the test fails here if none comes back.
            MethodWizard wizard = MethodWizard.Create(_Device, method, TestPackage.Log);
            Assert.NotNull(wizard);
            wizard.Start();
            // Start returns before the first page appears, so the launch waits for it by name.
            WaitPage(wizard, firstPage);
            return wizard;
        }

        static void WaitFor(Func<bool> condition, string what)
        {
            // Polls up to 750 times at 20 ms, about 15 seconds in all. The condition is checked
            // once more after the loop, so a condition that comes true on the last sleep still
            // passes.
            for (int i = 0; i < 750 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition(), what);
        }

        static void WaitPage(MethodWizard wizard, string page)
        {
            // The failure message names the page that was reached, or "none", to show where the
            // method stopped.
            WaitFor(() => wizard.CurrentPage != null && wizard.CurrentPage.Name == page, "page " + page + ", at " + (wizard.CurrentPage == null ? "none" : wizard.CurrentPage.Name));
        }

        static void Next(MethodWizard wizard, string page)
        {
            // Next only starts the move; the target page appears later on another thread.
            wizard.Next();
            WaitPage(wizard, page);
        }

        /// <summary>The user's choice or entry on the current page.</summary>
        static void Enter(MethodWizard wizard, string item, object value)
        {
            // Sets the item on the controller, creating it if the page has not yet bound one, as a
            // user's choice on that page would.
            wizard.Controller.GetOrCreateBindableDataItem(item).Value = value;
        }

        double DeviceValue(string name)
        {
            // Converting to double lets assertions compare bytes, ints and floats alike, for
            // example Assert.Equal(3, ...) on a byte channel selection.
            return Convert.ToDouble(TestPackage.DeviceValue(_Device, _Dtm, name));
        }

        /// <summary>The page has read this item of the device (the user's entry goes after it).</summary>
        static void WaitRead(MethodWizard wizard, string item)
        {
            // A null device value means the page has not yet finished reading this item.
            WaitFor(() => wizard.Controller.GetOrCreateBindableDataItem(item).DeviceValue != null, item + " read");
        }

        /// <summary>The device block in Auto, so the method takes it out of service first and returns it to Auto at its end.</summary>
        void InAuto()
        {
            // Target and actual mode are both set to 8, so a method will start by taking the block
            // out of service; tests then read 128 in the actual mode and 8 again at the end.
            _Transmitter.SetValue("Device_tb_mode_blk_target", "8");
            _Transmitter.SetValue("device_tb_block_actual", "8");
        }

        /// <summary>From channel B's options, the mA output of source 1 with an upscale fault level of 22 mA, up to the page that follows.</summary>
        void ChannelBAsMAOutput(MethodWizard wizard, string pageAfter)
        {
            Enter(wizard, "maOutput", true);
            // Choosing the mA output writes channel B's assignment as 3 on leaving the options
            // page; choosing against it writes 6.
            Next(wizard, "ChannelBAssignmentPage");
            Assert.Equal(3, DeviceValue("CH_SEL_B"));
            Enter(wizard, "MAO_SRC_VAR", 1);
            Next(wizard, "ChannelBRangePage");
            Assert.Equal(1, DeviceValue("MAO_SRC_VAR"));
            Next(wizard, "ChannelBFaultPage");
            WaitRead(wizard, "MAO_FLT_LEV");
            // The Next button appears only when the fault settings have been read, so the entries
            // below are made after that.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "fault settings read");
            Enter(wizard, "MAO_FLT_ACT", 0);
            // The level is entered as text and is read back from the device as 22.0.
            Enter(wizard, "MAO_FLT_LEV", "22");
            Next(wizard, pageAfter);
            Assert.Equal(22.0, DeviceValue("MAO_FLT_LEV"));
        }

        /// <summary>Channel C's method, its block taken out of service, this option chosen once the current assignment is shown.</summary>
        MethodWizard ChannelCOption(string option)
        {
            InAuto();
            MethodWizard wizard = Launch("ChannelCConfigurationMethod", "EnableOOSPage");
            Next(wizard, "ChannelCOptionsPage");
            // The BlockPreviousAndEnableNext button state is the sign that the current assignment
            // has been read and shown.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.BlockPreviousAndEnableNext, "assignment shown");
            Enter(wizard, option, true);
            return wizard;
        }

        /// <summary>Channel C made a frequency output, its block taken out of service, up to the choice of the output's scaling method.</summary>
        MethodWizard ChannelCFrequencyOutputUpToItsScaling()
        {
            // Starts the scaling method at 2, unlike the 0 and 1 the scaling tests enter, so their
            // checks on it can pass only after a write.
            _Transmitter.SetValue("FO_SCALING_METHOD", "2");
            MethodWizard wizard = ChannelCOption("FreqOutput");
            FrequencyOutputUpToItsScaling(wizard);
            return wizard;
        }

        /// <summary>From channel C's options with the frequency output chosen, through its source, direction and fault pages to the choice of its scaling method.</summary>
        static void FrequencyOutputUpToItsScaling(MethodWizard wizard)
        {
            Next(wizard, "ChannelCAssignmentPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.BlockPreviousAndEnableNext, "assignment read");
            Next(wizard, "ChannelCFreqOutSourcePage");
            WaitRead(wizard, "FO_SRC_VAR");
            Next(wizard, "ChanCFreqOutputDirectionPage");
            WaitRead(wizard, "FO_DIR");
            Next(wizard, "ChanCFreqFaultActionPage");
            // The fault action page shows Finish once it has read its values, and Next still moves
            // on to the scaling page.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Finish, "fault settings read");
            Next(wizard, "ChanCFreqScalingPage");
            // Answering 1 here leads to the page that chooses the scaling method.
            Enter(wizard, "FREQUENT_OUTPUT_SCALING", 1);
            Next(wizard, "ChooseFreqOutScalingPage");
        }

        /// <summary>Channel C made a discrete output, its block taken out of service, at the output's settings as read.</summary>
        MethodWizard ChannelCDiscreteOutputSettings()
        {
            MethodWizard wizard = ChannelCOption("DisOutput");
            Next(wizard, "ChannelCAssignmentPage");
            // The discrete output option writes channel C's assignment as 11, where None writes 6.
            Assert.Equal(11, DeviceValue("CH_SEL_C"));
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.BlockPreviousAndEnableNext, "assignment read");
            Next(wizard, "ChannelCDiscreteOuputPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Finish, "settings read");
            return wizard;
        }

        /// <summary>The inputs/outputs method, its block taken out of service, at the choice of channel.</summary>
        MethodWizard InputsOutputsOptions()
        {
            InAuto();
            MethodWizard wizard = Launch("InputsOutputsConfigurationMethod", "EnableOOSPage");
            Next(wizard, "InputsOutputsOptionsPage");
            // By the options page the method has taken the block out of service: 128 in the actual
            // mode, up from the 8 set by InAuto.
            Assert.Equal(128, DeviceValue("device_tb_block_actual"));
            return wizard;
        }

        /// <summary>From the inputs/outputs choice of channel, channel C with this option.</summary>
        static void InputsOutputsChannelC(MethodWizard wizard, string option)
        {
            Enter(wizard, "ChannelB", false);
            Enter(wizard, "ChannelC", true);
            Next(wizard, "ChannelCOptionsPage");
            // The options page fills in the current assignment after it opens; polling for its
            // text keeps the option from being entered before that.
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("CurrentChannelOption")).Text.StartsWith("Current 'Channel C'"), "assignment shown");
            Enter(wizard, option, true);
        }

        /// <summary>No further channel: the block goes back to Auto and the method ends.</summary>
        void InputsOutputsDone(MethodWizard wizard)
        {
            // Answering no to another channel sends the method to its end, where the block is back
            // in Auto.
            Enter(wizard, "btn_Yes", false);
            Next(wizard, "MethodCompletePage");
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void MAOutputLoopTestFixesTheOutputThenReleasesIt()
        {
            MethodWizard wizard = Launch("MAOutputLoopTestMethod", "mAOutputEntryPage");
            // The 4 mA choice fixes the output at 4.0 and turns simulation on (1) on the way to
            // the result page.
            Enter(wizard, "rdb_4ma", true);
            Next(wizard, "mAOutputResultPage");
            Assert.Equal(4.0, DeviceValue("MAO_FIXED_CURRENT"));
            Assert.Equal(1, DeviceValue("MAO_SIMULATE"));

            // From the result page, Next returns to the entry page; with no level chosen, the next
            // Next goes to the exit page, which turns simulation off (0).
            Next(wizard, "mAOutputEntryPage");
            Enter(wizard, "rdb_4ma", false);
            Next(wizard, "mAOutputExitPage");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(0, DeviceValue("MAO_SIMULATE"));
        }

        [Fact]
        public void MAOutputLoopTestRejectsAValueOutOfRange()
        {
            MethodWizard wizard = Launch("MAOutputLoopTestMethod", "mAOutputEntryPage");
            Enter(wizard, "rdb_other", true);
            Next(wizard, "mAOutputEditPage");
            // 25 is outside the range the method accepts, so it shows the invalid-value page
            // without turning simulation on, and Next returns to the edit page.
            Enter(wizard, "MAO_FIXED_CURRENT", "25");
            Next(wizard, "InValidValuePage");
            Assert.Equal(0, DeviceValue("MAO_SIMULATE"));
            Next(wizard, "mAOutputEditPage");
        }

        [Fact]
        public void CancelPartWayReleasesTheFixedOutput()
        {
            MethodWizard wizard = Launch("MAOutputLoopTestMethod", "mAOutputEntryPage");
            Enter(wizard, "rdb_20ma", true);
            Next(wizard, "mAOutputResultPage");
            Assert.Equal(20.0, DeviceValue("MAO_FIXED_CURRENT"));

            // Cancel from the result page goes to the abort page; the release is polled because it
            // comes after that page is shown.
            wizard.Cancel();
            WaitPage(wizard, "AbortmAOutputLoopTest");
            WaitFor(() => DeviceValue("MAO_SIMULATE") == 0, "output released");
        }

        [Fact]
        public void DiscreteOutputLoopTestFixesTheStateThenReleasesIt()
        {
            MethodWizard wizard = Launch("DiscreteOutputLoopTestMethod", "DiscreteOutputEntryPage");
            Enter(wizard, "rdbHigh", true);
            Next(wizard, "DiscreteOutputResultPage");
            // The high state is fixed as 1 with simulation on; leaving through the exit page sets
            // the fixed state to 255.
            Assert.Equal(1, DeviceValue("DO_FIX_STATE"));
            Assert.Equal(1, DeviceValue("DO_SIMULATE"));

            Next(wizard, "DiscreteOutputEntryPage");
            Enter(wizard, "rdbHigh", false);
            Next(wizard, "DiscreteOutputExitPage");
            Assert.Equal(255, DeviceValue("DO_FIX_STATE"));
        }

        [Fact]
        public void MassFlowSimulationOffSwitchesTheSimulationOff()
        {
            _Transmitter.SetValue("SIMU_VAR_SEL", "1");
            // With PROC_VAR_SIMULATION unset, the method opens on the off page and writes 0 to
            // SIMU_VAR_SEL; with it set to 1 it opens on the configuration page.
            MethodWizard wizard = Launch("SimulateMassFlowMethod", "SimulationMode_OffPage");
            WaitFor(() => DeviceValue("SIMU_VAR_SEL") == 0, "simulation off");
        }

        [Fact]
        public void AlertConditionSimulationOnWritesTheCondition()
        {
            MethodWizard wizard = Launch("AlertConditionSimulationMethod", "AlertConditionSimulationNotePage");
            Enter(wizard, "btn_Continue", true);
            Next(wizard, "AlertConditionEnablePage");
            Assert.Equal(1, DeviceValue("SIMULATE_ALERT_CONDITION"));
        }

        [Fact]
        public void ChannelBAsDiscreteOutputWritesTheAssignment()
        {
            MethodWizard wizard = Launch("ChannelBConfigurationMethod", "ChannelBOptionsPage");
            Enter(wizard, "maOutput", false);
            Next(wizard, "MethodCompletePage");
            Assert.Equal(6, DeviceValue("CH_SEL_B"));
        }

        [Fact]
        public void FieldDiagnosticAlertSimulationOnWritesTheSwitch()
        {
            // With BCK_SimulationActive set, the method opens on the note page; continuing writes
            // FD_SIMULATE as 2.
            _Transmitter.SetValue("BCK_SimulationActive", "True");
            MethodWizard wizard = Launch("AlertSimulationMethod", "AlertSimulationNotePage");
            Enter(wizard, "btn_Continue", true);
            Next(wizard, "AlertSimulationEnablePage");
            Assert.Equal(2, DeviceValue("FD_SIMULATE"));
        }

        [Fact]
        public void DensitySimulationOnWritesTheVariableAndTheWaveform()
        {
            _Transmitter.SetValue("PROC_VAR_SIMULATION", "1");
            MethodWizard wizard = Launch("SimulateDensityMethod", "DensityConfigurationPage");
            // The density method selects variable 1 itself, temperature selects 2, and the mass
            // flow checks below expect 0.
            WaitFor(() => DeviceValue("SIMU_VAR_SEL") == 1, "density selected");
            Enter(wizard, "SIMU_VAR_WAVEFORM_SEL", 1);
            // Waveform 1 leads to the fixed-value page; waveform 2, in the temperature test, leads
            // to the sine-or-sawtooth page.
            Next(wizard, "FixedValuePage");
            Assert.Equal(1, DeviceValue("SIMU_VAR_WAVEFORM_SEL"));
        }

        [Fact]
        public void TemperatureSimulationOnWritesTheVariableAndTheWaveform()
        {
            _Transmitter.SetValue("PROC_VAR_SIMULATION", "1");
            MethodWizard wizard = Launch("SimulateTemperatureMethod", "TemperatureConfigurationPage");
            WaitFor(() => DeviceValue("SIMU_VAR_SEL") == 2, "temperature selected");
            Enter(wizard, "SIMU_VAR_WAVEFORM_SEL", 2);
            Next(wizard, "SineOrSawtoothPage");
            Assert.Equal(2, DeviceValue("SIMU_VAR_WAVEFORM_SEL"));
        }

        [Fact]
        public void MassFlowSimulationOnWritesTheWaveform()
        {
            _Transmitter.SetValue("PROC_VAR_SIMULATION", "1");
            MethodWizard wizard = Launch("SimulateMassFlowMethod", "MassFlowRateConfigurationPage");
            Enter(wizard, "SIMU_VAR_WAVEFORM_SEL", 1);
            Next(wizard, "FixedValuePage");
            Assert.Equal(1, DeviceValue("SIMU_VAR_WAVEFORM_SEL"));
            Assert.Equal(0, DeviceValue("SIMU_VAR_SEL"));
        }

        [Fact]
        public void ChannelBAsMAOutputWritesTheFaultSettingsAndReturnsTheBlockToAuto()
        {
            InAuto();
            // With the block in Auto, the channel B method opens on EnableOOSPage; in
            // ChannelBAsDiscreteOutputWritesTheAssignment, without InAuto, it opens straight on
            // the options page.
            MethodWizard wizard = Launch("ChannelBConfigurationMethod", "EnableOOSPage");
            Next(wizard, "ChannelBOptionsPage");
            Assert.Equal(128, DeviceValue("device_tb_block_actual"));
            ChannelBAsMAOutput(wizard, "MethodCompletePage");
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        /// <summary>Discrete event 2 configured with its block out of service, up to the page that returns the block to Auto.</summary>
        MethodWizard ConfigureDiscreteEventUpToAuto()
        {
            InAuto();
            MethodWizard wizard = Launch("ConfigureDiscreteEventsMethod", "ConfigureEventsDeviceOutOfServicePage");
            Next(wizard, "ConfigureEventsSelectEhancedEventToConfigurePage");
            Assert.Equal(128, DeviceValue("device_tb_block_actual"));
            // the five radio buttons of the view, the second one chosen
            for (int i = 1; i <= 5; i++)
            {
                // The second button selects event index 1, as the check after Next expects.
                Enter(wizard, "DiscreteEvent_" + i + "_Btn", i == 2);
            }
            Next(wizard, "ConfigureEventsSelectSetPointOptionPage");
            Assert.Equal(1, DeviceValue("DIS_EVENT_INDEX"));
            Enter(wizard, "DIS_EVENT_ACTION", 1);
            Enter(wizard, "DIS_EVENT_PV", 0);
            Next(wizard, "ConfigureEventsConfigureSetPointPage");
            // The set point entries wait for the Next button, which appears when the page has read
            // the set points.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "set points read");
            Enter(wizard, "DIS_EVENT_SETPOINTA", "5");
            Next(wizard, "ConfigureEventsDiscreteEventsPage");
            Next(wizard, "ConfigureEventsNavigateToCongigureEventsPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "options shown");
            // Declining to configure another event leads to the page that returns the block to
            // Auto.
            Enter(wizard, "btn_Yes", false);
            Enter(wizard, "btn_No", true);
            Next(wizard, "ConfigureEventsDeviceAutoServicePage");
            return wizard;
        }

        [Fact]
        public void ConfigureDiscreteEventsWritesTheEventAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = ConfigureDiscreteEventUpToAuto();
            // Finish appears on the Auto page once the block is back in Auto; the event's action
            // and set point A (5.0) have been written by then.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Finish, "back in auto");
            Assert.Equal(1, DeviceValue("DIS_EVENT_ACTION"));
            Assert.Equal(5.0, DeviceValue("DIS_EVENT_SETPOINTA"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void ConfigureDiscreteEventsBlockThatStaysOutOfServiceOffersCancelThatReturnsItToAuto()
        {
            MethodWizard wizard = ConfigureDiscreteEventUpToAuto();
            // the block does not follow the Auto target written to it
            WaitFor(() => DeviceValue("Device_tb_mode_blk_target") == 8, "Auto written");
            // Once the Auto target is written, the actual mode is forced back to 128, and the
            // DTM's cache is expired so the page's next read sees it.
            _Transmitter.SetValue("device_tb_block_actual", "128");
            _Dtm.ExpireCache();
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Cancel, "Cancel offered");
            wizard.Cancel();
            WaitPage(wizard, "ConfigureEventsReturnToAutoModePage");
            // The cancelled text becomes visible only after the block has been returned to Auto,
            // and the test then checks the actual mode is 8.
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("MethodCancelled")).Visible, "back in auto and cancelled shown");
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void ChannelCFrequencyOutputScaledByFrequencyAndRateFactorWritesThemAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = ChannelCFrequencyOutputUpToItsScaling();
            // Scaling method 0 passes through the frequency factor and rate factor pages, 1
            // through pulses per unit, and 2 through units per pulse.
            Enter(wizard, "FO_SCALING_METHOD", 0);
            Next(wizard, "FrequencyFactorPage");
            Enter(wizard, "FO_FRQ_FAC", "2000");
            Next(wizard, "RateFactorPage");
            Enter(wizard, "FO_FLOW_FAC", "50");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(0, DeviceValue("FO_SCALING_METHOD"));
            Assert.Equal(2000.0, DeviceValue("FO_FRQ_FAC"));
            Assert.Equal(50.0, DeviceValue("FO_FLOW_FAC"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void ChannelCFrequencyOutputScaledByPulsesPerUnitWritesThemAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = ChannelCFrequencyOutputUpToItsScaling();
            Enter(wizard, "FO_SCALING_METHOD", 1);
            Next(wizard, "EnterPulseperUnitPage");
            Enter(wizard, "FO_PULSES_PER_UNIT", "10");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(1, DeviceValue("FO_SCALING_METHOD"));
            Assert.Equal(10.0, DeviceValue("FO_PULSES_PER_UNIT"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void MATrimTrimsBothEndsThenReleasesTheOutputAndReturnsTheBlockToAuto()
        {
            InAuto();
            MethodWizard wizard = Launch("TrimmAOutputMethod", "EnableOOSPage");
            Next(wizard, "TrimmAEntryPage");
            Next(wizard, "EntermAOutputLowTrim");
            // By the low trim page the method has turned the mA output's simulation on.
            Assert.Equal(1, DeviceValue("MAO_SIMULATE"));
            Enter(wizard, "MAO_FIXED_CURRENT", "4.02");
            Next(wizard, "VerifymAOutputPage");
            // Entering 4.02 as the measured low end writes 1 to MAO_START_LO_TRM.
            Assert.Equal(1, DeviceValue("MAO_START_LO_TRM"));
            // Yes on the verify page moves on to the 20 mA end, where the output is fixed at 20.0.
            Enter(wizard, "btn_Yes", true);
            Next(wizard, "SetmAOutputTo20mAPage");
            Next(wizard, "EntermAOutputHighTrim");
            Assert.Equal(20.0, DeviceValue("MAO_FIXED_CURRENT"));
            Enter(wizard, "MAO_FIXED_CURRENT", "19.98");
            Next(wizard, "VerifymAOutputPage");
            // The high trim, entered as 19.98, writes 1 to MAO_START_HO_TRM; the exit turns
            // simulation off and returns the block to Auto.
            Assert.Equal(1, DeviceValue("MAO_START_HO_TRM"));
            Next(wizard, "TrimmaOutputExitPage");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(0, DeviceValue("MAO_SIMULATE"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void MATrimAbortOffersCancelWhenReleasingTheOutputFails()
        {
            InAuto();
            MethodWizard wizard = Launch("TrimmAOutputMethod", "EnableOOSPage");
            Next(wizard, "TrimmAEntryPage");
            Next(wizard, "EntermAOutputLowTrim");
            // The write is refused only now, after simulation was turned on at the low trim page,
            // so the release that Cancel attempts is the step that fails.
            _Transmitter.Store(4027, 0, null); // MAO_FIXED_CURRENT: the device refuses its write
            wizard.Cancel();
            WaitPage(wizard, "AbortTrimmAOutput");
            // The message adds the button state reached, to show what was offered instead.
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Cancel, "Cancel offered, at " + wizard.ButtonState);
        }

        [Fact]
        public void FrequencyOutputLoopTestFixesTheOutputThenAnEnteredValueThenEnds()
        {
            MethodWizard wizard = Launch("FrequencyOutputLoopTestMethod", "FrequencyOutputEntryPage");
            Enter(wizard, "rdb1000Hz", true);
            // The test expects the fixed value 10000.0 with simulation on (1) after this choice.
            Next(wizard, "FrequencyOutputResultPage");
            Assert.Equal(10000.0, DeviceValue("FO_FIXED_VALUE"));
            Assert.Equal(1, DeviceValue("FO_SIMULATE"));
            Next(wizard, "FrequencyOutputEntryPage");
            Enter(wizard, "rdb1000Hz", false);
            Enter(wizard, "rdb_other", true);
            Next(wizard, "FrequencyOutputEditPage");
            // A value entered on the edit page, as text, replaces the fixed value: 500.0.
            Enter(wizard, "FO_FIXED_VALUE", "500");
            Next(wizard, "FrequencyOutputResultPage");
            Assert.Equal(500.0, DeviceValue("FO_FIXED_VALUE"));
            Next(wizard, "FrequencyOutputEntryPage");
            Enter(wizard, "rdb_other", false);
            Next(wizard, "FrequencyOutputExitPage");
            Next(wizard, "MethodCompletePage");
            // Leaving through the exit page resets the fixed value to 0.0.
            Assert.Equal(0.0, DeviceValue("FO_FIXED_VALUE"));
        }

        [Fact]
        public void FrequencyOutputLoopTestEndsWithTheSimulationOff()
        {
            MethodWizard wizard = Launch("FrequencyOutputLoopTestMethod", "FrequencyOutputEntryPage");
            // With no choice made, Next from the entry page goes straight to the exit page, and
            // the method ends with simulation off.
            Next(wizard, "FrequencyOutputExitPage");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(0, DeviceValue("FO_SIMULATE"));
        }

        [Fact]
        public void ChannelCAsNoneWritesTheAssignmentAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = ChannelCOption("NoneOutput");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(6, DeviceValue("CH_SEL_C"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void ChannelCAsDiscreteOutputWritesItsPolarityAndFaultActionAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = ChannelCDiscreteOutputSettings();
            Enter(wizard, "DO_POLARITY", 1);
            Enter(wizard, "DO_FLT_ACT", 1);
            Next(wizard, "MethodCompletePage");
            Assert.Equal(1, DeviceValue("DO_POLARITY"));
            Assert.Equal(1, DeviceValue("DO_FLT_ACT"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void ChannelCAsDiscreteFlowSwitchWritesItsSetpointsAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = ChannelCDiscreteOutputSettings();
            // Choosing variable 101 leads to the flow switch page, not to the end of the method.
            Enter(wizard, "DO_VAR", 101);
            Next(wizard, "ChannelCDiscreteFlowSwithPage");
            Assert.Equal(101, DeviceValue("DO_VAR"));
            // Entries are given as text; the set point and hysteresis read back as 12.5 and 7.0.
            Enter(wizard, "FLW_RATE_SW_SOURCE", "0");
            Enter(wizard, "FLW_RATE_SW_SETPOINT", "12.5");
            Enter(wizard, "FLW_RATE_SW_HYS", "7");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(12.5, DeviceValue("FLW_RATE_SW_SETPOINT"));
            Assert.Equal(7.0, DeviceValue("FLW_RATE_SW_HYS"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void InputsOutputsConfiguresChannelBAsMAOutputThenChannelCAsFlowSwitchAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = InputsOutputsOptions();
            Enter(wizard, "ChannelB", true);
            Next(wizard, "ChannelBOptionsPage");
            // Inside the inputs/outputs method, channel B's path ends on ConfigurationSuccessful
            // and not on MethodCompletePage.
            ChannelBAsMAOutput(wizard, "ConfigurationSuccessful");
            // Yes asks for another channel and returns to the channel options.
            Enter(wizard, "btn_Yes", true);
            Next(wizard, "InputsOutputsOptionsPage");

            InputsOutputsChannelC(wizard, "DisOutput");
            Next(wizard, "ChannelCAssignmentPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.BlockPreviousAndEnableNext, "assignment read");
            Next(wizard, "ChannelCDiscreteOuputPage");
            // Waits for the page to read DO_VAR before entering 101.
            WaitRead(wizard, "DO_VAR");
            Enter(wizard, "DO_VAR", 101);
            Next(wizard, "ChannelCDiscreteFlowSwithPage");
            Enter(wizard, "FLW_RATE_SW_SOURCE", "0");
            Enter(wizard, "FLW_RATE_SW_SETPOINT", "12.5");
            Enter(wizard, "FLW_RATE_SW_HYS", "7");
            Next(wizard, "ConfigurationSuccessful");
            Assert.Equal(101, DeviceValue("DO_VAR"));
            Assert.Equal(12.5, DeviceValue("FLW_RATE_SW_SETPOINT"));
            InputsOutputsDone(wizard);
        }

        [Fact]
        public void InputsOutputsConfiguresChannelBAsDiscreteOutputThenChannelCAsNoneThenExitsToAuto()
        {
            MethodWizard wizard = InputsOutputsOptions();
            Enter(wizard, "ChannelB", true);
            Next(wizard, "ChannelBOptionsPage");
            Enter(wizard, "maOutput", false);
            Next(wizard, "ConfigurationSuccessful");
            Assert.Equal(6, DeviceValue("CH_SEL_B"));
            Enter(wizard, "btn_Yes", true);
            Next(wizard, "InputsOutputsOptionsPage");

            InputsOutputsChannelC(wizard, "NoneOutput");
            Next(wizard, "ConfigurationSuccessful");
            Assert.Equal(6, DeviceValue("CH_SEL_C"));
            Next(wizard, "InputsOutputsOptionsPage");
            // Clearing channel C and choosing Exit ends the method, with the block back in Auto
            // (8).
            Enter(wizard, "ChannelC", false);
            Enter(wizard, "Exit", true);
            Next(wizard, "MethodCompletePage");
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void InputsOutputsConfiguresChannelCAsFrequencyOutputScaledByUnitsPerPulseAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = InputsOutputsOptions();
            InputsOutputsChannelC(wizard, "FreqOutput");
            FrequencyOutputUpToItsScaling(wizard);
            // Scaling method 2 leads to the units-per-pulse page, where 0.5 is entered and then
            // read back.
            Enter(wizard, "FO_SCALING_METHOD", 2);
            Next(wizard, "EnterUnitsperPulsePage");
            Enter(wizard, "FO_UNITS_PER_PULSE", "0.5");
            Next(wizard, "ConfigurationSuccessful");
            Assert.Equal(2, DeviceValue("FO_SCALING_METHOD"));
            Assert.Equal(0.5, DeviceValue("FO_UNITS_PER_PULSE"));
            InputsOutputsDone(wizard);
        }
    }
}
