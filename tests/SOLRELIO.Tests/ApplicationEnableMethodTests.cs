/*
 * Drives the application enable and disable methods and the GSV setup method through their pages
 * by name, answering each page through the controller's bindable data items, then checks what
 * reached the transmitter. Each test seeds the transmitter with SetValue, launches a method, and
 * checks device values both during the method and after Finish. Relaunch is needed whenever a test
 * changes a transmitter value after a first launch, because it expires the DTM's cache and builds
 * a new UI device before starting the method again. The blocks read 128 while a method holds them
 * and 8 once it returns them to Auto.
 */
using System;
using SOLRELIO.UI;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>Enabling and disabling the applications (CM, API, GSV, APM) and the GSV setup.</summary>
    public partial class ApplicationMethodTests
    {
        /// <summary>A new method on a new user interface device (features are read once per device).</summary>
        MethodWizard Relaunch(string method)
        {
            // Expiring the cache first makes the new wizard read the values the test just set on
            // the transmitter. Relaunch does not wait for the first page, so callers follow it
            // with WaitFor.
            _Dtm.ExpireCache();
            MethodWizard wizard = MethodWizard.Create(Build(), method, TestPackage.Log);
            wizard.Start();
            return wizard;
        }

        [Fact]
        public void DisableConcentrationMeasurementIsOfferedOnlyWhenLicensedAndWritesCMEnFalse()
        {
            // The test starts with CM_EN true, so the first launch shows that this flag alone does
            // not make disabling available.
            _Transmitter.SetValue("CM_EN", "True");
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            // codes 0: CM does not count as enabled, so only enabling is offered
            WaitFor(Launch("EnableDisableCMMethod"), "CM_EnableOptionFlowPage");

            // Licence value 8 moves the relaunched method to the disable page. The value is set
            // before Relaunch so that the new device reads it.
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "8");
            MethodWizard wizard = Relaunch("EnableDisableCMMethod");
            WaitFor(wizard, "CM_DisableOptionFlowPage");
            // Setting btn_Yes before Next answers the page's question. Next then waits for the
            // named page and moves past it.
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "CM_DisableDeviceOutOfServiceFlowPage");
            Next(wizard, "CM_IsDisabledFlowPage");
            // CM_EN already reads false while the wizard is on its closing pages, before Finish is
            // called.
            Assert.False(Convert.ToBoolean(DeviceValue("CM_EN")));
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
            // After Finish the device block reads 8 again, the Auto value that InAuto set at the
            // start.
            Assert.Equal(8, Convert.ToInt32(DeviceValue("device_tb_block_actual")));
        }

        [Fact]
        public void ConcentrationMeasurementMethodStopsAtTheAPMPageWhileAPMRuns()
        {
            // With PAO_FLUID_TYPE 1 and licence value 32768, the state the test name calls APM
            // running, the CM method's first page is CM_APMEnabledFlowPage and the test goes no
            // further.
            _Transmitter.SetValue("PAO_FLUID_TYPE", "1");
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "32768");
            WaitFor(Launch("EnableDisableCMMethod"), "CM_APMEnabledFlowPage");
        }

        [Fact]
        public void GSVIsEnabledAndDisabledThroughTheMeasurementBlockOutOfService()
        {
            // GSVGetFlow goes out of service when the device block is in Auto; the pages change the measurement block
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            MethodWizard wizard = Launch("EnableDisableGSVMethod");
            WaitFor(wizard, "GSV_EnableOptionFlowPage");
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "GSV_EnableDeviceOutOfServiceFlowPage");
            Next(wizard, "GSV_IsEnabledFlowPage");
            // The enable path writes VOL_FLOW_TYPE 1. The measurement block reads 128 while the
            // method's pages are showing.
            Assert.Equal(1, Convert.ToInt32(DeviceValue("VOL_FLOW_TYPE")));
            Assert.Equal(128, Convert.ToInt32(DeviceValue("measurement_tb_mode_blk_actual")));
            Finish(wizard);
            // Finish returns the measurement block to 8.
            Assert.Equal(8, Convert.ToInt32(DeviceValue("measurement_tb_mode_blk_actual")));

            // Setting MEA_DEV_FEA_GSV true is what turns the relaunched method to the disable
            // page.
            _Transmitter.SetValue("MEA_DEV_FEA_GSV", "True");
            wizard = Relaunch("EnableDisableGSVMethod");
            WaitFor(wizard, "GSV_DisableOptionFlowPage");
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "GSV_DisableDeviceOutOfServiceFlowPage");
            Next(wizard, "GSV_IsDisabledFlowPage");
            // Disabling writes VOL_FLOW_TYPE back to 0.
            Assert.Equal(0, Convert.ToInt32(DeviceValue("VOL_FLOW_TYPE")));
            Finish(wizard);
            Assert.Equal(8, Convert.ToInt32(DeviceValue("measurement_tb_mode_blk_actual")));
        }

        [Fact]
        public void APMDisablingIsOfferedOnlyWhenLicensedAndTheChosenApplicationReachesTheDevice()
        {
            // PAO_FLUID_TYPE 1 with the APM transducer block in Auto but no licence value set
            // produces the first run's page.
            _Transmitter.SetValue("PAO_FLUID_TYPE", "1");
            InAuto("APM_transducer_block_actual", "APM_transducer_blk_target");
            // codes 0: the running application does not count as enabled
            WaitFor(Launch("EnableDisableAPMMethod"), "APM_DiableOptionFlowPage");

            // With licence value 32768 the relaunched method offers the feature page. The APM
            // block reads 128 by the time the application choice appears.
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "32768");
            MethodWizard wizard = Relaunch("EnableDisableAPMMethod");
            WaitFor(wizard, "APM_FeatureEnableFlowPage");
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "APMToEnableflowOutOfServiceFlowPage");
            Next(wizard, "APM_SelectAppOptionPage");
            Assert.Equal(128, Convert.ToInt32(DeviceValue("APM_transducer_block_actual")));
            // Choosing Disable_btn writes PAO_FLUID_TYPE 0, and the next run starts from that
            // state.
            wizard.Controller.GetOrCreateBindableDataItem("Disable_btn").Value = true;
            Next(wizard, "APMisDisabledFlowPage");
            Assert.Equal(0, Convert.ToInt32(DeviceValue("PAO_FLUID_TYPE")));
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
            Assert.Equal(8, Convert.ToInt32(DeviceValue("APM_transducer_block_actual")));

            // With the fluid type now 0, the third run opens on APM_DiableOptionFlowPage and leads
            // to the same application choice.
            wizard = Relaunch("EnableDisableAPMMethod");
            WaitFor(wizard, "APM_DiableOptionFlowPage");
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "APMToEnableflowOutOfServiceFlowPage");
            Next(wizard, "APM_SelectAppOptionPage");
            // Choosing Liquidwitgas_btn writes PAO_FLUID_TYPE 1 again.
            wizard.Controller.GetOrCreateBindableDataItem("Liquidwitgas_btn").Value = true;
            Next(wizard, "APMLiqwitGasEnableFlowPage");
            Assert.Equal(1, Convert.ToInt32(DeviceValue("PAO_FLUID_TYPE")));
            Next(wizard, "MethodCompletePage");
            // The block already reads 8 once MethodCompletePage shows, so this run checks it
            // without calling Finish.
            Assert.Equal(8, Convert.ToInt32(DeviceValue("APM_transducer_block_actual")));
        }

        [Fact]
        public void GSVSetupWritesTheSpecialUnitAndReturnsTheBlockToAuto()
        {
            // The setup method runs with VOL_FLOW_TYPE 1 and the measurement block in Auto.
            _Transmitter.SetValue("VOL_FLOW_TYPE", "1");
            InAuto("measurement_tb_mode_blk_actual", "measurementTB_mode_blk_target");
            MethodWizard wizard = Launch("GSVSetupMethod");
            WaitFor(wizard, "EnableOOSPage");
            Next(wizard, "GSVVariablesPage");
            Assert.Equal(128, Convert.ToInt32(DeviceValue("measurement_tb_mode_blk_actual")));
            // Unit 253 is the choice that routes the method to GSVSpecialUnitPage, where the
            // factor and the text are entered.
            wizard.Controller.GetOrCreateBindableDataItem("GSV_FLOW_UNITS").Value = 253;
            Next(wizard, "GSVSpecialUnitPage");
            wizard.Controller.GetOrCreateBindableDataItem("GSV_FLOWFACTOR").Value = 2.5f;
            wizard.Controller.GetOrCreateBindableDataItem("GSV_FLOWTEXT").Value = "kNm3/d";
            Next(wizard, "MethodCompletePage");
            Finish(wizard);

            // After Finish, all three values are read from the device, along with the block's
            // return to 8.
            Assert.Equal(253, Convert.ToInt32(DeviceValue("GSV_FLOW_UNITS")));
            Assert.Equal(2.5f, Convert.ToSingle(DeviceValue("GSV_FLOWFACTOR")));
            Assert.Equal("kNm3/d", DeviceValue("GSV_FLOWTEXT"));
            Assert.Equal(8, Convert.ToInt32(DeviceValue("measurement_tb_mode_blk_actual")));
        }
    }
}
