using System;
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
using SOLRELIO.UI;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>
    /// Issue 9's methods (outputs, loop tests, simulation) launched by name as the method widget
    /// does, driven with Next against the transmitter stand-in. Pages call back from pool threads,
    /// so the tests poll the wizard.
    /// </summary>
    public class OutputMethodTests : IDisposable
    {
        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);
        DTM5700FFUIDevice _Device;

        public OutputMethodTests()
        {
            Assert.True(_Dtm.SetEnvironment("FT-101", new TestPackage.AuditingFrame()));
            _Dtm.SetCommunication(_Transmitter);
            Assert.True(_Dtm.Connect());
            _Device = TestPackage.BuildUIDevice(_Dtm);
        }

        public void Dispose()
        {
            _Device.Dispose();
            _Dtm.Dispose();
        }

        MethodWizard Launch(string method, string firstPage)
        {
            MethodWizard wizard = MethodWizard.Create(_Device, method, TestPackage.Log);
            Assert.NotNull(wizard);
            wizard.Start();
            WaitPage(wizard, firstPage);
            return wizard;
        }

        static void WaitFor(Func<bool> condition, string what)
        {
            for (int i = 0; i < 750 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
            Assert.True(condition(), what);
        }

        static void WaitPage(MethodWizard wizard, string page)
        {
            WaitFor(() => wizard.CurrentPage != null && wizard.CurrentPage.Name == page, "page " + page + ", at " + (wizard.CurrentPage == null ? "none" : wizard.CurrentPage.Name));
        }

        static void Next(MethodWizard wizard, string page)
        {
            wizard.Next();
            WaitPage(wizard, page);
        }

        /// <summary>The user's choice or entry on the current page.</summary>
        static void Enter(MethodWizard wizard, string item, object value)
        {
            wizard.Controller.GetOrCreateBindableDataItem(item).Value = value;
        }

        double DeviceValue(string name)
        {
            return Convert.ToDouble(TestPackage.DeviceValue(_Device, _Dtm, name));
        }

        /// <summary>The page has read this item of the device (the user's entry goes after it).</summary>
        static void WaitRead(MethodWizard wizard, string item)
        {
            WaitFor(() => wizard.Controller.GetOrCreateBindableDataItem(item).DeviceValue != null, item + " read");
        }

        /// <summary>Channel C made a frequency output, its block taken out of service, up to the choice of the output's scaling method.</summary>
        MethodWizard ChannelCFrequencyOutputUpToItsScaling()
        {
            _Transmitter.SetValue("Device_tb_mode_blk_target", "8");
            _Transmitter.SetValue("device_tb_block_actual", "8");
            _Transmitter.SetValue("FO_SCALING_METHOD", "2");
            MethodWizard wizard = Launch("ChannelCConfigurationMethod", "EnableOOSPage");
            Next(wizard, "ChannelCOptionsPage");
            Enter(wizard, "FreqOutput", true);
            Next(wizard, "ChannelCAssignmentPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.BlockPreviousAndEnableNext, "assignment read");
            Next(wizard, "ChannelCFreqOutSourcePage");
            WaitRead(wizard, "FO_SRC_VAR");
            Next(wizard, "ChanCFreqOutputDirectionPage");
            WaitRead(wizard, "FO_DIR");
            Next(wizard, "ChanCFreqFaultActionPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Finish, "fault settings read");
            Next(wizard, "ChanCFreqScalingPage");
            Enter(wizard, "FREQUENT_OUTPUT_SCALING", 1);
            Next(wizard, "ChooseFreqOutScalingPage");
            return wizard;
        }

        [Fact]
        public void MAOutputLoopTestFixesTheOutputThenReleasesIt()
        {
            MethodWizard wizard = Launch("MAOutputLoopTestMethod", "mAOutputEntryPage");
            Enter(wizard, "rdb_4ma", true);
            Next(wizard, "mAOutputResultPage");
            Assert.Equal(4.0, DeviceValue("MAO_FIXED_CURRENT"));
            Assert.Equal(1, DeviceValue("MAO_SIMULATE"));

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
            WaitFor(() => DeviceValue("SIMU_VAR_SEL") == 1, "density selected");
            Enter(wizard, "SIMU_VAR_WAVEFORM_SEL", 1);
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
            _Transmitter.SetValue("Device_tb_mode_blk_target", "8");
            _Transmitter.SetValue("device_tb_block_actual", "8");
            MethodWizard wizard = Launch("ChannelBConfigurationMethod", "EnableOOSPage");
            Next(wizard, "ChannelBOptionsPage");
            Assert.Equal(128, DeviceValue("device_tb_block_actual"));
            Enter(wizard, "maOutput", true);
            Next(wizard, "ChannelBAssignmentPage");
            Assert.Equal(3, DeviceValue("CH_SEL_B"));
            Enter(wizard, "MAO_SRC_VAR", 1);
            Next(wizard, "ChannelBRangePage");
            Assert.Equal(1, DeviceValue("MAO_SRC_VAR"));
            Next(wizard, "ChannelBFaultPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "fault settings read");
            Enter(wizard, "MAO_FLT_ACT", 0);
            Enter(wizard, "MAO_FLT_LEV", "22");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(22.0, DeviceValue("MAO_FLT_LEV"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void ConfigureDiscreteEventsWritesTheEventAndReturnsTheBlockToAuto()
        {
            _Transmitter.SetValue("Device_tb_mode_blk_target", "8");
            _Transmitter.SetValue("device_tb_block_actual", "8");
            MethodWizard wizard = Launch("ConfigureDiscreteEventsMethod", "ConfigureEventsDeviceOutOfServicePage");
            Next(wizard, "ConfigureEventsSelectEhancedEventToConfigurePage");
            Assert.Equal(128, DeviceValue("device_tb_block_actual"));
            // the five radio buttons of the view, the second one chosen
            for (int i = 1; i <= 5; i++)
            {
                Enter(wizard, "DiscreteEvent_" + i + "_Btn", i == 2);
            }
            Next(wizard, "ConfigureEventsSelectSetPointOptionPage");
            Assert.Equal(1, DeviceValue("DIS_EVENT_INDEX"));
            Enter(wizard, "DIS_EVENT_ACTION", 1);
            Enter(wizard, "DIS_EVENT_PV", 0);
            Next(wizard, "ConfigureEventsConfigureSetPointPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "set points read");
            Enter(wizard, "DIS_EVENT_SETPOINTA", "5");
            Next(wizard, "ConfigureEventsDiscreteEventsPage");
            Next(wizard, "ConfigureEventsNavigateToCongigureEventsPage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Next, "options shown");
            Enter(wizard, "btn_Yes", false);
            Enter(wizard, "btn_No", true);
            Next(wizard, "ConfigureEventsDeviceAutoServicePage");
            WaitFor(() => wizard.ButtonState == MethodPageButtonState.Finish, "back in auto");
            Assert.Equal(1, DeviceValue("DIS_EVENT_ACTION"));
            Assert.Equal(5.0, DeviceValue("DIS_EVENT_SETPOINTA"));
            Assert.Equal(8, DeviceValue("device_tb_block_actual"));
        }

        [Fact]
        public void ChannelCFrequencyOutputScaledByFrequencyAndRateFactorWritesThemAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = ChannelCFrequencyOutputUpToItsScaling();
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
    }
}
