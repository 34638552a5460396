/*
 * Drives the meter verification wizards against the FFTransmitter, using the class's Launch,
 * WaitFor, Next, Finish and DeviceValue helpers. Tests pick an output behaviour and step through
 * the out-of-service pages. They wait for the run to report done, cancel a running verification
 * and read the last results into the table. RunMeterVerification launches the method and sets the
 * behaviour radio items before Next. A held behaviour leads to the out-of-service pages, while
 * continue measuring goes straight to the progress page.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>Meter verification methods against the transmitter stand-in, whose run reads done (state 16, 100 %).</summary>
    public partial class ApplicationMethodTests
    {
        /// <summary>
        /// behaviour names one of the three radio items; nextPage is the page Next must reach,
        /// which depends on that choice.
        /// </summary>
        MethodWizard RunMeterVerification(string behaviour, string nextPage)
        {
            MethodWizard wizard = Launch("RunMeterVerificationMethod");
            WaitFor(wizard, "SelectOutputBehaviour");
            // the page's Enter chooses continue measuring
            foreach (string option in behaviour == "ContinueMeasuring" ? new string[0] : new[] { "ContinueMeasuring", "OutputHeldAtLastValue", "OutputHeldAtFault" })
            {
                // Sets the chosen option true and the other two false, as a radio group would
                // leave them.
                wizard.Controller.GetOrCreateBindableDataItem(option).Value = option == behaviour;
            }
            Next(wizard, nextPage);
            return wizard;
        }

        static StaticTextBlock Text(MethodWizard wizard, string name)
        {
            return (StaticTextBlock)wizard.Controller.GetControl(name);
        }

        static void WaitForNext(MethodWizard wizard)
        {
            // Polls for up to about ten seconds (500 × 20 ms) until the page offers Next, which
            // the tests expect once the run reads done.
            for (int i = 0; i < 500 && wizard.ButtonState != MethodPageButtonState.Next; i++) Thread.Sleep(20);
            Assert.Equal(MethodPageButtonState.Next, wizard.ButtonState);
        }

        [Fact]
        public void MeterVerificationContinuingToMeasureStartsOnlineAndStoresTheRunIndex()
        {
            MethodWizard wizard = RunMeterVerification("ContinueMeasuring", "MeterVerificationInProgress");
            // FRF_ONLINE_MV_START reads 1 as soon as the progress page shows.
            Assert.Equal(1, Convert.ToInt32(DeviceValue("FRF_ONLINE_MV_START")));
            WaitForNext(wizard);
            Assert.Equal("Meter verification passed.", Text(wizard, "MeterVerificationInProgresstxt").Text);
            // The run index is read back from the transmitter after the run has passed.
            Assert.Equal(4, Convert.ToInt32(DeviceValue("FRF_DS_INDEX")));
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
        }

        [Fact]
        public void MeterVerificationWithOutputsHeldRunsWithTheBlockOutOfServiceAndReturnsItToAuto()
        {
            MethodWizard wizard = RunMeterVerification("OutputHeldAtLastValue", "EnableOOSPage");
            Next(wizard, "HeldAtLastValuePage");
            // On the held path the block reads 128 before the run starts; after the last Next it
            // must be back at 8.
            Assert.Equal(128, Convert.ToInt32(DeviceValue("MV_TB_blk_actual")));
            Next(wizard, "MeterVerificationInProgress");
            Assert.Equal(1, Convert.ToInt32(DeviceValue("FRF_EN")));
            // Held at last value leaves FRF_MV_FAULT_ALARM at 0; held at fault writes 1, as the
            // cancel test checks.
            Assert.Equal(0, Convert.ToInt32(DeviceValue("FRF_MV_FAULT_ALARM")));
            WaitForNext(wizard);
            Assert.Equal("Meter verification passed.", Text(wizard, "MeterVerificationInProgresstxt").Text);
            Next(wizard, "MethodCompletePage");
            Assert.Equal(8, Convert.ToInt32(DeviceValue("MV_TB_blk_actual")));
        }

        [Fact]
        public void CancelAbortsARunningMeterVerificationAndReturnsTheBlockToAuto()
        {
            // Preset before launch, so the progress page shows 40 % and Cancel meets a run that is
            // still in progress.
            _Transmitter.SetValue("FRF_MV_ABORTSTATE", "1");
            _Transmitter.SetValue("FRF_MV_PROGRESS", "40");
            MethodWizard wizard = RunMeterVerification("OutputHeldAtFault", "EnableOOSPage");
            Next(wizard, "HeldAtFaultValuePage");
            Next(wizard, "MeterVerificationInProgress");
            Assert.Equal(1, Convert.ToInt32(DeviceValue("FRF_MV_FAULT_ALARM")));
            // The progress text is polled because the page updates it from another thread.
            for (int i = 0; i < 500 && Text(wizard, "MeterVerificationInProgresstxt").Text != "Meter verification in progress: 40 %"; i++) Thread.Sleep(20);
            Assert.Equal("Meter verification in progress: 40 %", Text(wizard, "MeterVerificationInProgresstxt").Text);

            // Cancel on the progress page leads to MVAborted, after which FRF_EN reads 5 and the
            // block is back at 8.
            wizard.Cancel();
            WaitFor(wizard, "MVAborted");
            for (int i = 0; i < 500 && !Text(wizard, "MethodCancelled").Visible; i++) Thread.Sleep(20);
            Assert.True(Text(wizard, "MethodCancelled").Visible);
            Assert.Equal(5, Convert.ToInt32(DeviceValue("FRF_EN")));
            Assert.Equal(8, Convert.ToInt32(DeviceValue("MV_TB_blk_actual")));
        }

        [Fact]
        public void AnAbortTheTransmitterRefusesOffersCancel()
        {
            // a transmitter without the data set index, which the abort writes with FRF_EN
            XDocument configuration = XDocument.Load(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"));
            // Every FFCommandDefinition with index 3511 is removed from a loaded copy; the
            // configuration file itself is left as it is.
            configuration.Descendants("FFCommandDefinition").Where(c => (string)c.Attribute("index") == "3511").Remove();
            // Saved to the temp folder under a fixed name, so each run overwrites the previous
            // copy.
            string path = Path.Combine(Path.GetTempPath(), "FFConfiguration-no-FRF_DS_INDEX.xml");
            configuration.Save(path);
            var transmitter = new FFTransmitter(path, TestPackage.Log);
            transmitter.SetValue("FRF_MV_ABORTSTATE", "1");
            // The DTM switches to the new transmitter and drops its cache, so no value from the
            // first transmitter is read.
            _Dtm.SetCommunication(transmitter);
            _Dtm.ExpireCache();
            MethodWizard wizard = RunMeterVerification("OutputHeldAtFault", "EnableOOSPage");
            Next(wizard, "HeldAtFaultValuePage");
            Next(wizard, "MeterVerificationInProgress");

            wizard.Cancel();
            WaitFor(wizard, "MVAborted");
            // With the abort's write refused, the wizard is expected to end up offering Cancel
            // rather than Next.
            for (int i = 0; i < 500 && wizard.ButtonState != MethodPageButtonState.Cancel; i++) Thread.Sleep(20);
            Assert.Equal(MethodPageButtonState.Cancel, wizard.ButtonState);
        }

        [Fact]
        public void ShowLast20ResultsReadsTheRunsIntoTheTable()
        {
            // Created rather than launched, so the row items can be added before Start.
            MethodWizard wizard = MethodWizard.Create(_Device, "ShowLast20ResultsMethod", TestPackage.Log);
            // the items the view's table rows make; the page fills them
            foreach (string column in new[] { "RunNumber", "LPONormalizedData", "AbortCode" })
            {
                wizard.Controller.GetOrCreateBindableDataItem("FCFVDatalog_" + column + "_BitX0");
            }
            wizard.Start();
            WaitFor(wizard, "UploadMessagePage");
            for (int i = 0; i < 500 && !Text(wizard, "MeterVerificationResults").Visible; i++) Thread.Sleep(20);
            Assert.True(Text(wizard, "MeterVerificationResults").Visible);
            Assert.False(Text(wizard, "DelayMessage").Visible);
            Assert.Equal(5, Convert.ToInt32(wizard.Controller.GetItem("FCFVDatalog_RunNumber_BitX0").Value));
            // The expected text is 0.1 formatted with N4 in the current culture.
            Assert.Equal(0.1.ToString("N4"), wizard.Controller.GetItem("FCFVDatalog_LPONormalizedData_BitX0").Value);
            Assert.Equal(0, Convert.ToInt32(wizard.Controller.GetItem("FCFVDatalog_AbortCode_BitX0").Value));
            Finish(wizard);
        }
    }
}
