/*
 * Drives the concentration matrix methods through the shared harness: saving and loading a file,
 * entering matrix data, resetting, and locking or unlocking. Every path has the same shape. A
 * first page takes a transducer block out of service, the method's pages write their values, and a
 * closing page returns the block to Auto, which each test checks with Mode. The lock tests also
 * make the lock state unreadable or hold the block out of service with HoldCMBlockOutOfService.
 * They check that the wizard then offers Cancel and reports a block it could not return to Auto.
 */
using System;
using System.Threading;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>Concentration matrix methods (licensed: CM) driven to their last pages against the stand-in.</summary>
    public partial class ApplicationMethodTests
    {
        /// <summary>
        /// Reads the named actual mode from the transmitter as an int, the form in which the Auto
        /// and out-of-service checks compare it.
        /// </summary>
        int Mode(string actual) { return Convert.ToInt32(DeviceValue(actual)); }

        [Fact]
        public void MatrixSavedToAFileAndLoadedBackReturnsTheDeviceBlockToAutoEachTime()
        {
            // The licence and CM_EN are seeded before InAuto, whose cache expiry makes both
            // visible to the first launch.
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "8");
            _Transmitter.SetValue("CM_EN", "True");
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            // Save runs first, then load runs on the same block, so the load starts from the Auto
            // state the save left. The check at the end of each pass catches a block left out of
            // service.
            foreach (string method in new[] { "SaveMatrixMethod", "LoadMatrixMethod" })
            {
                bool save = method == "SaveMatrixMethod";
                MethodWizard wizard = Launch(method);
                WaitFor(wizard, "EnableOOSPage");
                Next(wizard, save ? "SaveMatrixPage" : "LoadMatrixPage");
                Assert.Equal(128, Mode("device_tb_block_actual"));
                // The same curve number and file name are written in both passes and read back
                // from the device after the success page.
                wizard.Controller.GetOrCreateBindableDataItem("CONF_FILE_CURVE_NUM").Value = 3;
                wizard.Controller.GetOrCreateBindableDataItem("CONF_FILE_NAME").Value = "brine";
                Next(wizard, save ? "SaveSuccessfulPage" : "LoadSuccessfulPage");
                Assert.Equal(1, Convert.ToInt32(DeviceValue(save ? "CONF_FILE_SAVE" : "CONF_FILE_RESTORE")));
                // CONF_FILE_TYPE is expected to be 5 after either method, although the test sets
                // no file type itself.
                Assert.Equal(5, Convert.ToInt32(DeviceValue("CONF_FILE_TYPE")));
                Assert.Equal(3, Convert.ToInt32(DeviceValue("CONF_FILE_CURVE_NUM")));
                Assert.Equal("brine", DeviceValue("CONF_FILE_NAME"));
                Next(wizard, "MethodCompletePage");
                Finish(wizard);
                Assert.Equal(8, Mode("device_tb_block_actual"));
            }
        }

        [Fact]
        public void EnteredMatrixDataIsShownFromTheDeviceAndTheEditReachesIt()
        {
            InAuto("CM_transducer_blk_actual", "CM_transducer_blk_target");
            MethodWizard wizard = Launch("EnterMatrixDataMethod");
            WaitFor(wizard, "EnableOOSPage");
            // The items are taken before Next, so these same objects are observed while the data
            // page fills them from the device.
            DataItem refTemp = wizard.Controller.GetOrCreateBindableDataItem("CM_REF_TEMP");
            DataItem cell = wizard.Controller.GetOrCreateBindableDataItem("CurveTemperature2Concentration3");
            Next(wizard, "LoadMatrixDataPage");
            // Polls for about 5 s until the page's read has filled the reference temperature,
            // which is expected to be 20 from the transmitter.
            for (int i = 0; i < 500 && refTemp.DeviceValue == null; i++) Thread.Sleep(10);
            Assert.Equal(20f, refTemp.DeviceValue);
            // The edit is made after the read and reaches the device when Next leaves the data
            // page.
            cell.Value = 1234.5f;
            Next(wizard, "EnterMatrixDataComplete");
            Assert.Equal(1234.5f, Convert.ToSingle(DeviceValue("CurveTemperature2Concentration3")));
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
            Assert.Equal(8, Mode("CM_transducer_blk_actual"));
        }

        [Fact]
        public void ResetMatrixWritesTheResetWithTheBlockOutOfServiceAndReturnsItToAuto()
        {
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "8");
            InAuto("CM_transducer_blk_actual", "CM_transducer_blk_target");
            MethodWizard wizard = Launch("ResetMatrixMethod");
            WaitFor(wizard, "EnableOOSPage");
            Next(wizard, "ResetMatrixDataPage");
            Assert.Equal(128, Mode("CM_transducer_blk_actual"));
            Next(wizard, "ResetMatrixDataComplete");
            // The reset is written while the block is out of service, before the method's
            // completion page.
            Assert.Equal(1, Convert.ToInt32(DeviceValue("CM_CURVE_RESET")));
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
            Assert.Equal(8, Mode("CM_transducer_blk_actual"));
        }

        [Fact]
        public void LockUnlockLocksAnUnlockedMatrixAndReturnsTheBlockToAuto()
        {
            InAuto("CM_transducer_blk_actual", "CM_transducer_blk_target");
            MethodWizard wizard = Launch("CMLockUnlockMethod");
            WaitFor(wizard, "CMEnableDeviceOutOfServicePage");
            Next(wizard, "CMOptionPage");
            // Waits up to 5 s for the please-wait text to hide. CMDisable shown afterwards is the
            // state this test treats as unlocked.
            for (int i = 0; i < 500 && ((StaticTextBlock)wizard.Controller.GetControl("PleaseWaitMessage")).Visible; i++) Thread.Sleep(10);
            Assert.True(((StaticTextBlock)wizard.Controller.GetControl("CMDisable")).Visible);
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "CMEnableDiableDescriptionPage");
            // The lock is written on leaving the option page, while the block is still out of
            // service.
            Assert.Equal(1, Convert.ToInt32(DeviceValue("CM_CURVE_LOCK")));
            Next(wizard, "CMLockDeviceAutoServicePage");
            // The auto-service page turns Finish on once the block is back in Auto. The loop
            // asserts nothing, and the Finish helper checks the end.
            for (int i = 0; i < 500 && wizard.ButtonState != MethodPageButtonState.Finish; i++) Thread.Sleep(10);
            Finish(wizard);
            Assert.Equal(8, Mode("CM_transducer_blk_actual"));
        }

        [Fact]
        public void LockUnlockOffersCancelWhenTheLockStateCannotBeRead()
        {
            InAuto("CM_transducer_blk_actual", "CM_transducer_blk_target");
            // Stored before launch, so the option page's read of the lock gets no data and only
            // Cancel may be offered.
            _Transmitter.Store(2041, 0, new byte[0]); // CM_CURVE_LOCK: the device answers its read with no data
            MethodWizard wizard = Launch("CMLockUnlockMethod");
            WaitFor(wizard, "CMEnableDeviceOutOfServicePage");
            Next(wizard, "CMOptionPage");
            WaitForButtons(wizard, MethodPageButtonState.Cancel);
        }

        /// <summary>The page has written the target back to Auto; before its check 3 s later, the block's actual mode goes back out of service.</summary>
        void HoldCMBlockOutOfService()
        {
            // One second falls inside the three-second window described in the summary. If the
            // page's timing changes, the stored mode may arrive after the page's check, and the
            // test will no longer see a failed return.
            Thread.Sleep(1000);
            _Transmitter.Store(2016, 2, new byte[] { 128 }); // CM block actual mode, a record apart from the target
            // Expired so that the page's next read sees 128 rather than a cached 8.
            _Dtm.ExpireCache();
        }

        [Fact]
        public void LockUnlockConfirmsAutoOnTheBlocksActualModeAndOffersCancelThatReturnsABlockThatStaysOutOfService()
        {
            InAuto("CM_transducer_blk_actual", "CM_transducer_blk_target");
            MethodWizard wizard = Launch("CMLockUnlockMethod");
            WaitFor(wizard, "CMEnableDeviceOutOfServicePage");
            Next(wizard, "CMOptionPage");
            // In the first half, Cancel on the option page leads to the return-to-auto page. That
            // page's check meets the held block and must show NotAbleToSetAuto.
            wizard.Cancel();
            WaitFor(wizard, "CMLockReturnToAutoModePage");
            HoldCMBlockOutOfService();
            for (int i = 0; i < 600 && wizard.ButtonState != MethodPageButtonState.Finish; i++) Thread.Sleep(10);
            Assert.True(((StaticTextBlock)wizard.Controller.GetControl("NotAbleToSetAuto")).Visible);

            // In the second half, InAuto writes both modes back to 8 over the stored 128 before a
            // second wizard runs the lock path.
            InAuto("CM_transducer_blk_actual", "CM_transducer_blk_target");
            wizard = Relaunch("CMLockUnlockMethod");
            WaitFor(wizard, "CMEnableDeviceOutOfServicePage");
            Next(wizard, "CMOptionPage");
            for (int i = 0; i < 500 && ((StaticTextBlock)wizard.Controller.GetControl("PleaseWaitMessage")).Visible; i++) Thread.Sleep(10);
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "CMEnableDiableDescriptionPage");
            Next(wizard, "CMLockDeviceAutoServicePage");
            // With the block held out of service during the auto-service page, the wizard must
            // offer Cancel. The return-to-auto page after Cancel meets no hold this time, so
            // NotAbleToSetAuto stays hidden and the block ends in Auto.
            HoldCMBlockOutOfService();
            for (int i = 0; i < 1000 && wizard.ButtonState != MethodPageButtonState.Cancel; i++) Thread.Sleep(10);
            wizard.Cancel();
            WaitFor(wizard, "CMLockReturnToAutoModePage");
            for (int i = 0; i < 1000 && wizard.ButtonState != MethodPageButtonState.Finish; i++) Thread.Sleep(10);
            Assert.False(((StaticTextBlock)wizard.Controller.GetControl("NotAbleToSetAuto")).Visible);
            Assert.Equal(8, Mode("CM_transducer_blk_actual"));
        }
    }
}
