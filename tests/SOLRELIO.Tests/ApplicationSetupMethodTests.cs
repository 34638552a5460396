/*
 * Adds the API referral, APM setup and APM contract totals tests to the shared class, using its
 * Launch, Next, WaitFor, InAuto and DeviceValue helpers. Each method first takes its transducer
 * block out of service. Edits are made on a page only after that page has finished its own read,
 * and the device is read back after Finish. That read-back checks the written values and that the
 * block is back in Auto. The APM tests seed ApmLicensed, and the not-enabled test shows both APM
 * methods refusing to start without it.
 */
using System;
using System.Threading;
using SOLRELIO.UI;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>API referral setup, APM setup and APM contract totals against the transmitter stand-in.</summary>
    public partial class ApplicationMethodTests
    {
        /// <summary>
        /// The licence value the APM tests write to tb_DEVICE_PERM_LICENSE to take the licensed
        /// path.
        /// </summary>
        const string ApmLicensed = "2048";

        /// <summary>The page's own read has ended (it sets the buttons when done), so its items hold the device's values.</summary>
        static void WaitForButtons(MethodWizard wizard, MethodPageButtonState state)
        {
            // Polls every 10 ms for about 5 s, half the page wait, then asserts, so a page that
            // never reaches the state fails here with both states reported.
            for (int i = 0; i < 500 && wizard.ButtonState != state; i++) Thread.Sleep(10);
            Assert.Equal(state, wizard.ButtonState);
        }

        /// <summary>API referral setup launched with the PM block in Auto, on to the table page once the block is out of service.</summary>
        MethodWizard APIReferralSetupAtTheTablePage()
        {
            // The PM transducer block is seeded in Auto before launch; each caller checks for
            // itself that the block went out of service.
            InAuto("PM_transducer_blk_actual", "PM_transducer_blk_target");
            MethodWizard wizard = Launch("APIReferralSetupMethod");
            WaitFor(wizard, "EnableOOSPage");
            Next(wizard, "APIChooseTabNumPage");
            return wizard;
        }

        [Fact]
        public void APIReferralSetupWritesTableTemperatureAndPressureAndReturnsTheBlockToAuto()
        {
            MethodWizard wizard = APIReferralSetupAtTheTablePage();
            Assert.Equal(128, Convert.ToInt32(DeviceValue("PM_transducer_blk_actual")));
            // Choosing FifityNine selects the table, and PM_TABLE_TYPE is expected to read back as
            // 117 for it.
            wizard.Controller.GetOrCreateBindableDataItem("FifityNine").Value = true;
            Next(wizard, "APITemperaturePage");
            // Edits are made only after the page has set its buttons, so the page's own read
            // cannot replace them with the device's old values.
            WaitForButtons(wizard, MethodPageButtonState.Next);
            wizard.Controller.GetOrCreateBindableDataItem("PM_REF_TEMP").Value = 15f;
            Next(wizard, "APIPressurePage");
            // The pressure page is the last input page, so it offers Finish rather than Next.
            WaitForButtons(wizard, MethodPageButtonState.Finish);
            wizard.Controller.GetOrCreateBindableDataItem("PM_REF_PRESSURE").Value = 101.5f;
            Next(wizard, "MethodCompletePage");
            Finish(wizard);

            Assert.Equal(117, Convert.ToInt32(DeviceValue("PM_TABLE_TYPE")));
            Assert.Equal(15f, Convert.ToSingle(DeviceValue("PM_REF_TEMP")));
            Assert.Equal(101.5f, Convert.ToSingle(DeviceValue("PM_REF_PRESSURE")));
            Assert.Equal(8, Convert.ToInt32(DeviceValue("PM_transducer_blk_actual")));
        }

        [Fact]
        public void APIReferralSetupTemperaturePageOffersCancelWhenItsReadFails()
        {
            MethodWizard wizard = APIReferralSetupAtTheTablePage();
            wizard.Controller.GetOrCreateBindableDataItem("FifityNine").Value = true;
            // Stored after the table choice but before Next, so only the temperature page's read
            // meets the unanswered record. It stores null here, where the other tests store an
            // empty array.
            _Transmitter.Store(4851, 0, null); // PM_TEMP_UNITS: the device answers no read of it
            Next(wizard, "APITemperaturePage");
            WaitForButtons(wizard, MethodPageButtonState.Cancel);
        }

        [Fact]
        public void APIReferralSetupThermalCoefficientOutOfRangeIsRefusedAgainWhenNextIsPressedUnedited()
        {
            MethodWizard wizard = APIReferralSetupAtTheTablePage();
            // Choosing Six leads to the thermal expansion page instead of the temperature page.
            wizard.Controller.GetOrCreateBindableDataItem("Six").Value = true;
            Next(wizard, "APIThermalExpnsionPage");
            // 0.001 is out of range, so Next goes to the validation page. Going back and pressing
            // Next without editing must reach the validation page a second time; the test asserts
            // nothing beyond these page names.
            wizard.Controller.GetOrCreateBindableDataItem("PM_TEC").Value = 0.001f;
            Next(wizard, "APIThermalValidationdegFPage");
            Next(wizard, "APIThermalExpnsionPage");
            Next(wizard, "APIThermalValidationdegFPage");
        }

        [Fact]
        public void APMSetupWritesTheFluidAndProductionTypeWithTheBlockOutOfServiceAndReturnsItToAuto()
        {
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", ApmLicensed);
            // Fluid type is seeded as 1 before launch, and 1 is expected again after the liquid
            // with gas choice.
            _Transmitter.SetValue("PAO_FLUID_TYPE", "1");
            InAuto("APM_transducer_block_actual", "APM_transducer_blk_target");
            MethodWizard wizard = Launch("APMSetupMethod");
            WaitFor(wizard, "APMAppSetupEnableOOSPage");
            Next(wizard, "SelectFluidTypePage");
            Assert.Equal(128, Convert.ToInt32(DeviceValue("APM_transducer_block_actual")));
            wizard.Controller.GetOrCreateBindableDataItem("Liquidwitgas_btn").Value = true;
            Next(wizard, "APMProductionTypePage");
            wizard.Controller.GetOrCreateBindableDataItem("PAO_PRODUCTION_TYPE").Value = 1;
            Next(wizard, "LiquidWithGasPage");
            // the edited production type is written on Next, with Next off until the block is back in Auto
            MethodPageButtonState? first = null;
            // Attached only once LiquidWithGasPage is shown, so it records the first button change
            // caused by the next Next. If no change comes, first stays null and the assertion
            // fails.
            wizard.ButtonStateChanged += state => { if (first == null) first = state; };
            Next(wizard, "MethodCompletePage");
            Assert.Equal(MethodPageButtonState.Disabled, first);
            Finish(wizard);

            Assert.Equal(1, Convert.ToInt32(DeviceValue("PAO_FLUID_TYPE")));
            Assert.Equal(1, Convert.ToInt32(DeviceValue("PAO_PRODUCTION_TYPE")));
            Assert.Equal(8, Convert.ToInt32(DeviceValue("APM_transducer_block_actual")));
        }

        [Fact]
        public void APMContractTotalsWritesTimeZoneOffsetAndClockAndReturnsTheBlockToAuto()
        {
            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", ApmLicensed);
            // Contract totals is launched with fluid type 3, whereas APM setup uses 1.
            _Transmitter.SetValue("PAO_FLUID_TYPE", "3");
            InAuto("APM_transducer_block_actual", "APM_transducer_blk_target");
            MethodWizard wizard = Launch("APMContractTotalsMethod");
            WaitFor(wizard, "ConfifureAPMEnableOOSPage");
            Next(wizard, "DateTimeSettingPage");
            Assert.Equal(128, Convert.ToInt32(DeviceValue("APM_transducer_block_actual")));
            // Answering yes on the date and time page leads on to the time zone, offset and
            // daylight pages.
            wizard.Controller.GetOrCreateBindableDataItem("btn_Yes").Value = true;
            Next(wizard, "APMTimeZonePage");
            wizard.Controller.GetOrCreateBindableDataItem("APM_TIME_ZONE").Value = 33;
            Next(wizard, "APMOffsetPage");
            wizard.Controller.GetOrCreateBindableDataItem("APM_TIME_ZONE_OFFSET").Value = 5.5f;
            Next(wizard, "APMDayLightPage");
            Next(wizard, "RealTimeClockPage");
            wizard.Controller.GetOrCreateBindableDataItem("RTC_DATE_TIME").Value = new DateTime(2026, 3, 4, 5, 6, 7);
            Next(wizard, "ContractTotalsPage");
            Next(wizard, "DeviceReturnToAutoPage");
            // Waits up to 10 s, reading the device each time, for the block's actual mode to
            // return to 8 before leaving the return-to-auto page. The loop asserts nothing itself.
            for (int i = 0; i < 500 && Convert.ToInt32(DeviceValue("APM_transducer_block_actual")) != 8; i++) Thread.Sleep(20);
            Next(wizard, "MethodCompletePage");
            Finish(wizard);

            Assert.Equal(33, Convert.ToInt32(DeviceValue("APM_TIME_ZONE")));
            Assert.Equal(5.5f, Convert.ToSingle(DeviceValue("APM_TIME_ZONE_OFFSET")));
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), Convert.ToDateTime(DeviceValue("RTC_DATE_TIME")));
            Assert.Equal(8, Convert.ToInt32(DeviceValue("APM_transducer_block_actual")));
        }

        [Fact]
        public void APMSetupsTakeTheirNotEnabledPathUntilTheDeviceLicensesAPM()
        {
            // Fluid type is set and the cache expired without any licence value, so both APM
            // methods open on the not-enabled page.
            _Transmitter.SetValue("PAO_FLUID_TYPE", "1");
            _Dtm.ExpireCache();
            Assert.Equal("APMAppNotEnablePage", Launch("APMSetupMethod").CurrentPage.Name);
            Assert.Equal("APMAppNotEnablePage", Launch("APMContractTotalsMethod").CurrentPage.Name);

            _Transmitter.SetValue("tb_DEVICE_PERM_LICENSE", ApmLicensed);
            _Dtm.ExpireCache();
            // The licensed run uses a newly built UI device and polls with WaitFor instead of
            // using Launch's page event.
            MethodWizard licensed = MethodWizard.Create(Build(), "APMContractTotalsMethod", TestPackage.Log);
            licensed.Start();
            WaitFor(licensed, "DateTimeSettingPage");
        }
    }
}
