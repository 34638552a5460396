/*
 * Drives the meter verification, matrix, application and device settings wizards by name through a
 * shared harness. Each test instance connects a DTM to a transmitter loaded from
 * FFConfiguration.xml, builds a UI device from it, and launches a MethodWizard on that device.
 * Tests seed transmitter values and expire the DTM cache so the seeds are seen. They then step the
 * wizard with Next and Cancel, polling for the expected page name or button state. Finally they
 * read values back from the device to check what the method wrote. The helpers here are shared by
 * the other parts of this partial class.
 */
using System;
using System.Collections.Generic;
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
using SOLRELIO.DTM5700FFBL;
using SOLRELIO.UI;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>The meter verification, concentration matrix, application and device settings methods launched by name as the UI device does, against the transmitter stand-in.</summary>
    public partial class ApplicationMethodTests : IDisposable
    {
        readonly TestPackage.AuditingFrame _Frame = new TestPackage.AuditingFrame();
        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();
        /// <summary>
        /// Built from the package's FFConfiguration.xml. Field initializers run before the
        /// constructor body, so it already exists when the constructor hands it to the DTM. Tests
        /// seed what the device answers by calling SetValue and Store on it directly.
        /// </summary>
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);
        /// <summary>
        /// Assigned only in the constructor, after the DTM is connected; every wizard that Launch
        /// starts runs on this device.
        /// </summary>
        readonly DTM5700FFUIDevice _Device;

        /// <summary>
        /// xUnit makes a new instance for each test and calls Dispose after it. Each test therefore
        /// gets its own transmitter, DTM and device, and values seeded in one test do not carry
        /// into another.
        /// </summary>
        public ApplicationMethodTests()
        {
            // SetEnvironment and Connect are asserted, so a failing step stops the test before any
            // wizard runs. The UI device is built only after Connect has succeeded.
            Assert.True(_Dtm.SetEnvironment("FT-101", _Frame));
            _Dtm.SetCommunication(_Transmitter);
            Assert.True(_Dtm.Connect());
            _Device = Build();
        }

        /// <summary>
        /// Kept apart from the constructor so the licensing tests can build a second UI device
        /// after changing the licence value and expiring the cache.
        /// </summary>
        DTM5700FFUIDevice Build()
        {
            return TestPackage.BuildUIDevice(_Dtm);
        }

        /// <summary>
        /// Disposes the UI device before the DTM it was built from, the reverse of the order in
        /// which the constructor made them.
        /// </summary>
        public void Dispose()
        {
            _Device.Dispose();
            _Dtm.Dispose();
        }

        /// <summary>
        /// Creates the wizard for a method name and blocks for up to 10 s until its first page is
        /// shown. The returned wizard may still be reading values for that page, so callers wait
        /// for buttons or messages before relying on its items.
        /// </summary>
        MethodWizard Launch(string method)
        {
            MethodWizard wizard = MethodWizard.Create(_Device, method, TestPackage.Log);
            Assert.NotNull(wizard);
            var shown = new ManualResetEvent(false);
            // Subscribed before Start so that a page raised during Start itself still sets the
            // event. The event stays set afterwards, so only the first page counts here.
            wizard.PageChanged += page => shown.Set();
            wizard.Start();
            Assert.True(shown.WaitOne(10000), method + " showed no page");
            return wizard;
        }

        /// <summary>
        /// Each method name must reach some first page within Launch's timeout. The page's name and
        /// type are written to the log, but the test asserts only that a current page exists.
        /// </summary>
        [Theory]
        [InlineData("RunMeterVerificationMethod")]
        [InlineData("ShowLast20ResultsMethod")]
        [InlineData("SaveMatrixMethod")]
        [InlineData("LoadMatrixMethod")]
        [InlineData("EnterMatrixDataMethod")]
        [InlineData("ResetMatrixMethod")]
        [InlineData("CMLockUnlockMethod")]
        [InlineData("EnableDisableAPIMethod")]
        [InlineData("EnableDisableCMMethod")]
        [InlineData("EnableDisableGSVMethod")]
        [InlineData("EnableDisableAPMMethod")]
        [InlineData("APIReferralSetupMethod")]
        [InlineData("APMSetupMethod")]
        [InlineData("APMContractTotalsMethod")]
        [InlineData("RealTimeClockMethod")]
        [InlineData("GSVSetupMethod")]
        [InlineData("SensorTypeMethod")]
        [InlineData("LicenceUploadMethod")]
        [InlineData("LDOptimizationMethod")]
        [InlineData("ServicePortMethod")]
        public void MethodStartsOnItsFirstPage(string method)
        {
            MethodWizard wizard = Launch(method);
            Assert.NotNull(wizard.CurrentPage);
            TestPackage.Log.Error(method + " -> " + wizard.CurrentPage.Name + " (" + wizard.CurrentPage.GetType().Name + ")");
        }

        static void WaitFor(MethodWizard wizard, string page)
        {
            // Polls every 10 ms for up to 1000 tries, about 10 s, and a null page counts as not
            // yet shown. Pages are matched by name only, so if the wizard already shows the named
            // page the wait ends at once.
            for (int i = 0; i < 1000 && (wizard.CurrentPage == null || wizard.CurrentPage.Name != page); i++) Thread.Sleep(10);
            Assert.Equal(page, wizard.CurrentPage.Name);
        }

        static void Next(MethodWizard wizard, string page)
        {
            // Because WaitFor matches by name, the expected page must differ from the current one
            // for this call to prove that Next moved the wizard.
            wizard.Next();
            WaitFor(wizard, page);
        }

        static void Finish(MethodWizard wizard)
        {
            // Next on the last page ends the method. IsFinished is then polled for about 10 s, the
            // same budget WaitFor uses.
            wizard.Next();
            for (int i = 0; i < 1000 && !wizard.IsFinished; i++) Thread.Sleep(10);
            Assert.True(wizard.IsFinished);
        }

        /// <summary>The value the transmitter holds, read again.</summary>
        object DeviceValue(string name)
        {
            // Tests check their results with this rather than with the wizard's data items, so a
            // value only counts once it has reached the transmitter.
            return TestPackage.DeviceValue(_Device, _Dtm, name);
        }

        void InAuto(string actual, string target)
        {
            // Writes the target before the actual mode, both as 8, the value every test later
            // expects once a method returns its block to Auto. ExpireCache then drops the DTM's
            // cached reads, so the next reads come from the transmitter, including any seed
            // written just before this call.
            _Transmitter.SetValue(target, "8");
            _Transmitter.SetValue(actual, "8");
            _Dtm.ExpireCache();
        }

        [Fact]
        public void RealTimeClockWritesZoneOffsetAndDateTimeAndReturnsTheBlockToAuto()
        {
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            MethodWizard wizard = Launch("RealTimeClockMethod");
            WaitFor(wizard, "ConfigureEnableOOSPage");
            Next(wizard, "TimeZonePage");
            // Moving past the first page has changed the actual mode from the 8 InAuto seeded to
            // 128, the value these tests treat as out of service.
            Assert.Equal(128, Convert.ToInt32(DeviceValue("device_tb_block_actual")));
            wizard.Controller.GetOrCreateBindableDataItem("RTC_TIME_ZONE").Value = 33;
            Next(wizard, "OffsetPage");
            // 5.5f is exact in binary floating point, so the exact Assert.Equal on the read-back
            // value can hold.
            wizard.Controller.GetOrCreateBindableDataItem("RTC_TIME_ZONE_OFFSET").Value = 5.5f;
            Next(wizard, "DayLightPage");
            Next(wizard, "RealTimeClockPage");
            var clock = new DateTime(2024, 5, 14, 10, 20, 30);
            wizard.Controller.GetOrCreateBindableDataItem("RTC_DATE_TIME").Value = clock;
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
            // Each edit is checked on the transmitter after Finish, together with the block being
            // back at 8.
            Assert.Equal(33, Convert.ToInt32(DeviceValue("RTC_TIME_ZONE")));
            Assert.Equal(5.5f, Convert.ToSingle(DeviceValue("RTC_TIME_ZONE_OFFSET")));
            Assert.Equal(clock, Convert.ToDateTime(DeviceValue("RTC_DATE_TIME")));
            Assert.Equal(8, Convert.ToInt32(DeviceValue("device_tb_block_actual")));
        }

        [Fact]
        public void RealTimeClockCancelledOutOfServiceKeepsNextAndCancelOffUntilTheBlockIsBackInAuto()
        {
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            MethodWizard wizard = Launch("RealTimeClockMethod");
            WaitFor(wizard, "ConfigureEnableOOSPage");
            Next(wizard, "TimeZonePage");
            // Cancel is pressed only once the time zone page has turned Next on, so its own read
            // has ended. This loop asserts nothing and falls through after about 10 s.
            for (int i = 0; i < 1000 && wizard.ButtonState != MethodPageButtonState.Next; i++) Thread.Sleep(10);
            wizard.Cancel();
            WaitFor(wizard, "RealTimeCancelReturnToAutoMode");
            // Right after cancelling, the return-to-auto page keeps both Next and Cancel off.
            Assert.Equal(MethodPageButtonState.CancelDisabled, wizard.ButtonState);
            // Waits for the buttons to become fully Disabled. The loop asserts nothing; the mode
            // check below decides the result.
            for (int i = 0; i < 1000 && wizard.ButtonState != MethodPageButtonState.Disabled; i++) Thread.Sleep(10);
            Assert.Equal(8, Convert.ToInt32(DeviceValue("device_tb_block_actual")));
        }

        [Fact]
        public void RealTimeClockEntryThatIsNoDateTakesTheInvalidTimePage()
        {
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            MethodWizard wizard = Launch("RealTimeClockMethod");
            WaitFor(wizard, "ConfigureEnableOOSPage");
            Next(wizard, "TimeZonePage");
            // With the time zone left unedited, the wizard goes from TimeZonePage straight to
            // DayLightPage. The first test, after setting 33, meets OffsetPage instead.
            Next(wizard, "DayLightPage");
            Next(wizard, "RealTimeClockPage");
            // A string that is not a DateTime is put into the item to force the invalid-time
            // branch.
            wizard.Controller.GetOrCreateBindableDataItem("RTC_DATE_TIME").Value = "no date";
            Next(wizard, "InValidTimePage");
            // The device still holds 1 January 2000, the value the test expects when nothing was
            // written.
            Assert.Equal(new DateTime(2000, 1, 1), Convert.ToDateTime(DeviceValue("RTC_DATE_TIME")));
        }

        [Fact]
        public void SensorTypeWritesTheStraightTubeCodeAndReturnsTheBlockToAuto()
        {
            // This method takes the measurement block out of service, not the device block.
            InAuto("measurement_tb_mode_blk_actual", "measurementTB_mode_blk_target");
            MethodWizard wizard = Launch("SensorTypeMethod");
            WaitFor(wizard, "SensorTypePageOutOfService");
            Next(wizard, "SensorTypeSelectionFlowPage");
            Assert.Equal(128, Convert.ToInt32(DeviceValue("measurement_tb_mode_blk_actual")));
            wizard.Controller.GetOrCreateBindableDataItem("SensorType_Straight_Btn").SetDeviceValue(true);
            Next(wizard, "SensorTypeStraightTubePage");
            Next(wizard, "SensorTypeAutoServicePage");
            // Polls for about 10 s until the completion text is shown, and only then presses
            // Finish.
            for (int i = 0; i < 500 && !((StaticTextBlock)wizard.Controller.GetControl("SensorType_device_inServiceMode_Completed")).Visible; i++) Thread.Sleep(20);
            Finish(wizard);

            Assert.Equal(1, Convert.ToInt32(DeviceValue("SENSOR_CODE_MEASURE")));
            Assert.Equal(8, Convert.ToInt32(DeviceValue("measurement_tb_mode_blk_actual")));
        }

        [Fact]
        public void EnableConcentrationMeasurementWritesCMEnWithTheBlockOutOfServiceAndReturnsItToAuto()
        {
            // The licence is seeded before InAuto so that InAuto's cache expiry also covers it.
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "8");
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            MethodWizard wizard = Launch("EnableDisableCMMethod");
            WaitFor(wizard, "CM_EnableOptionFlowPage");
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "CM_EnableDeviceOutOfServicePage");
            Next(wizard, "CMIsEnabledFlowPage");
            // CM_EN is already set on the device while the wizard shows CMIsEnabledFlowPage,
            // before the method completes.
            Assert.True(Convert.ToBoolean(DeviceValue("CM_EN")));
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
            Assert.Equal(8, Convert.ToInt32(DeviceValue("device_tb_block_actual")));
        }

        [Fact]
        public void EnableAPIReferralWritesPMEnWithTheBlockOutOfServiceAndReturnsItToAuto()
        {
            // API referral is launched with licence value 16, whereas concentration measurement is
            // launched with 8.
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "16");
            InAuto("device_tb_block_actual", "Device_tb_mode_blk_target");
            MethodWizard wizard = Launch("EnableDisableAPIMethod");
            WaitFor(wizard, "API_EnableOptionFlowPage");
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "APIToEnableflowOutOfServiceFlowPage");
            Next(wizard, "APIisEnabledFlowPage");
            Assert.True(Convert.ToBoolean(DeviceValue("PM_EN")));
            // ApiEnabledReturnToAutoEnabled queues no page once the block is back in Auto: the method ends there
            Finish(wizard);
            Assert.Equal(8, Convert.ToInt32(DeviceValue("device_tb_block_actual")));
        }

        [Fact]
        public void ServicePortIsEnabledWhenTheUserAgrees()
        {
            MethodWizard wizard = Launch("ServicePortMethod");
            WaitFor(wizard, "SPOptionPage");
            // Waits up to 10 s for the please-wait text to hide. After that, SPDisable must be
            // visible for the test to go on to agreeing.
            for (int i = 0; i < 500 && ((StaticTextBlock)wizard.Controller.GetControl("PleaseWaitMessage")).Visible; i++) Thread.Sleep(20);
            Assert.True(((StaticTextBlock)wizard.Controller.GetControl("SPDisable")).Visible);
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "SPEnableDescriptionPage");
            Finish(wizard);
            Assert.Equal(1, Convert.ToInt32(DeviceValue("USB_PORT_EN")));
        }

        /// <summary>
        /// Both methods read an on/off setting on their first page. With that setting's record
        /// answering no data, the page must end with only Cancel on. WaitForButtons is defined in
        /// ApplicationSetupMethodTests.cs.
        /// </summary>
        [Theory]
        [InlineData("ServicePortMethod", "SPOptionPage", 4512)] // USB_PORT_EN
        [InlineData("LDOptimizationMethod", "LD_InitialDescriptionPage", 1002)] // EN_LD_OPTIMIZATION
        public void AnOnOffSettingOffersCancelWhenItsStateCannotBeRead(string method, string page, int index)
        {
            _Transmitter.Store(index, 0, new byte[0]); // the device answers the state's read with no data
            MethodWizard wizard = Launch(method);
            WaitFor(wizard, page);
            WaitForButtons(wizard, MethodPageButtonState.Cancel);
        }

        [Fact]
        public void ConcentrationMatrixTakesItsNotLicensedPathUntilTheDeviceLicensesIt()
        {
            // With no licence seeded, the first page of ResetMatrixMethod is already the
            // not-licensed page.
            Assert.Equal("FeatureNotEnabledPage", Launch("ResetMatrixMethod").CurrentPage.Name);

            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", "8");
            _Dtm.ExpireCache();
            // A newly built UI device is used after the licence change and cache expiry. Start is
            // called without Launch, so WaitFor's polling takes the place of the page event.
            MethodWizard licensed = MethodWizard.Create(Build(), "ResetMatrixMethod", TestPackage.Log);
            licensed.Start();
            WaitFor(licensed, "ResetMatrixDataPage");
        }

        [Fact]
        public void UploadedLicenceKeyIsRefusedAndLicensesNothing()
        {
            MethodWizard wizard = Launch("LicenceUploadMethod");
            WaitFor(wizard, "UploadSelectLicencePage");
            wizard.Controller.GetOrCreateBindableDataItem("Permanent_License_Btn").SetDeviceValue(true);
            wizard.Next();
            WaitFor(wizard, "PermanentLicencePage");
            // The key is written through the controller rather than through a data item, and the
            // method is expected to reach the failed page.
            wizard.Controller.SetValue("PERM_LICENSE_KEY", "0123456789ABCDEF");
            wizard.Next();

            WaitFor(wizard, "PermanentLicenceFailedPage");
            // The refused key leaves the concentration measurement feature unlicensed on the UI
            // device.
            Assert.False(_Device.IsFeatureEnabled("IsCMFeatureLicensed"));
        }

        [Fact]
        public void DeviceResetWritesTheChosenRestart()
        {
            MethodWizard wizard = Launch("DeviceResetMethod");
            // Launch has already waited for the first page, so the restart choice is set on that
            // page directly.
            wizard.Controller.GetOrCreateBindableDataItem("btn_Processor").SetDeviceValue(true);
            wizard.Next();
            // The reset is given about 30 s, three times the budget of the other waits.
            for (int i = 0; i < 3000 && !wizard.IsFinished; i++) Thread.Sleep(10);

            Assert.True(wizard.IsFinished);
            // RESTART is compared as text, so the check holds whatever numeric type the read
            // returns.
            Assert.Equal("4", DeviceValue("RESTART").ToString());
        }
    }
}
