/*
 * Launches methods by name on a UI device built over a connected Device5700FFDTM and steps through
 * their wizards page by page. Tests check which page each choice leads to and which values end up
 * in the FFTransmitter. NewDevice connects the DTM on its first call and replaces the UI device on
 * later ones. A test that presets transmitter values therefore calls it first, and Launch then
 * builds a new device that reads them. Every wait polls with a timeout.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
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
    /// Methods launched by name as the method widget does (MethodWizard.Create) on the user
    /// interface device, driven with Next against the transmitter stand-in. Pages call back from
    /// pool threads (a block mode change waits 3 s before it reads the mode back), so the tests
    /// poll the wizard.
    /// </summary>
    public class MethodTests : IDisposable
    {
        static readonly string FFConfiguration = Path.Combine(TestPackage.Folder, "FFConfiguration.xml");
        /// <summary>
        /// The actual mode item of every block the all-block methods change; PutAllOutOfService
        /// must leave each one at 128.
        /// </summary>
        static readonly string[] Actuals = { "rb_mode_blk_actual", "measurement_tb_mode_blk_actual", "device_tb_block_actual", "tot_inv_TB_blk_actual",
                                             "MV_TB_blk_actual", "PM_transducer_blk_actual", "CM_transducer_blk_actual", "APM_transducer_block_actual" };

        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();
        /// <summary>
        /// Not readonly: WriteTheDeviceRefusesGoesToTheBadStatusPage replaces it before the first
        /// Launch, so NewDevice connects the DTM to the reduced configuration.
        /// </summary>
        FFTransmitter _Transmitter = new FFTransmitter(FFConfiguration, TestPackage.Log);
        /// <summary>
        /// Null until the first NewDevice, which Dispose checks for.
        /// </summary>
        DTM5700FFUIDevice _Device;

        public void Dispose()
        {
            if (_Device != null)
            {
                _Device.Dispose();
            }
            _Dtm.Dispose();
        }

        /// <summary>A user interface device of its own (features are read once per device), connected on first use.</summary>
        DTM5700FFUIDevice NewDevice()
        {
            // The DTM is set up and connected once per test; later calls keep that connection and
            // only swap the UI device.
            if (_Device == null)
            {
                Assert.True(_Dtm.SetEnvironment("FT-101", new TestPackage.AuditingFrame()));
                _Dtm.SetCommunication(_Transmitter);
                Assert.True(_Dtm.Connect());
            }
            else
            {
                // The old device is disposed before the new one is built, so only one UI device
                // stays attached to the DTM.
                _Device.Dispose();
            }
            _Device = TestPackage.BuildUIDevice(_Dtm);
            return _Device;
        }

        MethodWizard Launch(string method)
        {
            // Each launch goes through NewDevice, so features are read afresh from the
            // transmitter.
            MethodWizard wizard = MethodWizard.Create(NewDevice(), method, TestPackage.Log);
            Assert.NotNull(wizard);
            wizard.Start();
            return wizard;
        }

        static void WaitFor(Func<bool> condition, string what, int seconds = 15)
        {
            // seconds × 50 rounds of 20 ms; the default 15 gives 750 polls.
            for (int i = 0; i < seconds * 50 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
            // Checked once more after the loop so a condition met during the last sleep passes;
            // what labels the failure.
            Assert.True(condition(), what);
        }

        static void WaitPage(MethodWizard wizard, string page, int seconds = 15)
        {
            // The failure text is built before the wait starts, so the page it names as "at" is
            // the one current when waiting began.
            WaitFor(() => wizard.CurrentPage != null && wizard.CurrentPage.Name == page, "page " + page + ", at " + (wizard.CurrentPage == null ? "none" : wizard.CurrentPage.Name), seconds);
        }

        /// <summary>Next on the current page; then the page it leads to.</summary>
        static void Next(MethodWizard wizard, string page, int seconds = 15)
        {
            // Next returns before the page changes; the wait covers the callback from the pool
            // thread.
            wizard.Next();
            WaitPage(wizard, page, seconds);
        }

        /// <summary>Next on a last page ends the method.</summary>
        static void Finish(MethodWizard wizard)
        {
            wizard.Next();
            // The method ends asynchronously, so IsFinished is polled.
            WaitFor(() => wizard.IsFinished, "finished");
        }

        /// <summary>The value the transmitter holds (the data set's cache dropped first).</summary>
        int DeviceValue(string name)
        {
            // Reads through _Device, so it needs a built device; every test launches or calls
            // NewDevice before reading.
            return Convert.ToInt32(TestPackage.DeviceValue(_Device, _Dtm, name));
        }

        void SetMode(string actual, string target, int mode)
        {
            // Target is set before actual, both as text, and the DTM's cache is expired so the
            // method's first read sees the new mode.
            _Transmitter.SetValue(target, mode.ToString());
            _Transmitter.SetValue(actual, mode.ToString());
            _Dtm.ExpireCache();
        }

        [Fact]
        public void StartTotalizerWritesItsCommand()
        {
            MethodWizard wizard = Launch("StartTotalizer3Method");
            WaitPage(wizard, "StartTotalizer_3_FlowPage");
            Next(wizard, "StartTotalizer_3_StartedFlowPage");
            Finish(wizard);

            // Only the transmitter's final TOT_INV_CON value is checked.
            Assert.Equal(7, DeviceValue("TOT_INV_CON"));
        }

        [Fact]
        public void ResetAllInventoriesWritesItsCommand()
        {
            MethodWizard wizard = Launch("ResetAllInventoriesMethod");
            WaitPage(wizard, "ResetInvent_EnableFlowPage");
            Next(wizard, "ResetInvent_AllTotalizersFlowPage");
            Finish(wizard);

            Assert.Equal(4, DeviceValue("TOT_INV_CON"));
        }

        [Fact]
        public void ChangeBlockModeTakesTheBlockOutOfServiceAndBack()
        {
            // NewDevice connects the DTM first so SetMode can expire its cache; Launch then builds
            // a new device that reads mode 8.
            NewDevice();
            SetMode("measurement_tb_mode_blk_actual", "measurementTB_mode_blk_target", 8);
            MethodWizard wizard = Launch("MeasurementBlkModeStatusChangeMethod");
            WaitPage(wizard, "WarningMessagePage");
            // With the block at 8, the first page shows the out-of-service warning; after Next,
            // both target and actual read 128.
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("OOSWarningMessage")).Visible, "OOS warning shown");
            Next(wizard, "MethodCompletePage");
            Assert.Equal(128, DeviceValue("measurementTB_mode_blk_target"));
            Assert.Equal(128, DeviceValue("measurement_tb_mode_blk_actual"));

            // The second launch starts from 128 and shows the auto warning; finishing returns the
            // actual mode to 8.
            wizard = Launch("MeasurementBlkModeStatusChangeMethod");
            WaitPage(wizard, "WarningMessagePage");
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("AUTOWarningMessage")).Visible, "AUTO warning shown");
            Next(wizard, "MethodCompletePage");
            Finish(wizard);
            Assert.Equal(8, DeviceValue("measurement_tb_mode_blk_actual"));
        }

        [Fact]
        public void PutAllOutOfServiceSetsEveryBlockOutOfService()
        {
            MethodWizard wizard = Launch("PutAllOutOfServiceMethod");
            WaitPage(wizard, "WarningPage");
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("WarningPagetxt")).Visible, "warning shown");
            // Up to 60 s: eight blocks change, and a mode change waits 3 s before reading back, so
            // 8 × 3 = 24 s already passes the default 15.
            Next(wizard, "MethodCompletePage", 60);
            Finish(wizard);

            Assert.All(Actuals, actual => Assert.Equal(128, DeviceValue(actual)));
        }

        [Fact]
        public void ReturnAllToServiceWithEveryBlockInAutoEndsCancelled()
        {
            NewDevice();
            // Every actual set to 8 before launch, so the method finds no block out of service and
            // ends on MethodCancelledPage.
            foreach (string actual in Actuals)
            {
                _Transmitter.SetValue(actual, "8");
            }
            _Dtm.ExpireCache();
            MethodWizard wizard = Launch("ReturnAllToServiceMethod");
            WaitPage(wizard, "WarningPage");
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("AlreadyInService")).Visible, "already in service shown");
            Next(wizard, "MethodCancelledPage");
        }

        /// <summary>Through the configure method to its totalizer page, the block taken out of service on the way.</summary>
        MethodWizard ConfigureToSelection()
        {
            MethodWizard wizard = Launch("ConfigureTotalizersAndInventoriesMethod");
            WaitPage(wizard, "ConfigureTotalizerAndInventoryPageOutOfService");
            Next(wizard, "ConfigureTotalizerAndInventorySelectionPage");
            // Reading 128 here confirms the out-of-service step finished before the selection page
            // is used.
            Assert.Equal(128, DeviceValue("tot_inv_TB_blk_actual"));
            return wizard;
        }

        [Fact]
        public void ConfigureTotalizersWritesTheChangesAndReturnsTheBlockToAuto()
        {
            NewDevice();
            // Starts in mode 8, the value the method must restore at the end.
            SetMode("tot_inv_TB_blk_actual", "TOT_INV_CON_mode_blk_target", 8);
            MethodWizard wizard = ConfigureToSelection();
            // the radio button and the text control of the view
            wizard.Controller.GetOrCreateBindableDataItem("Totalizer_Btn").SetValue(true);
            Next(wizard, "ConfigureTotalizerAndInventoryTotalizerPage");
            // The source set to 5 here must reach the transmitter by the time the method finishes.
            wizard.Controller.GetOrCreateBindableDataItem("CFG_TOT1_SRC").Value = 5;
            Next(wizard, "ConfigureTotalizerAndInventoryDeviceOutOfServicePage");
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("ConfigureTotalizerAndInventoryPageFinished")).Visible, "finished shown");
            Finish(wizard);

            Assert.Equal(5, DeviceValue("CFG_TOT1_SRC"));
            Assert.Equal(8, DeviceValue("tot_inv_TB_blk_actual"));
        }

        [Fact]
        public void CancelRunsTheAbortPagesThatReturnTheBlockToAuto()
        {
            NewDevice();
            SetMode("tot_inv_TB_blk_actual", "TOT_INV_CON_mode_blk_target", 8);
            MethodWizard wizard = ConfigureToSelection();
            // Cancel on the selection page runs the abort pages rather than ending the method at
            // once.
            wizard.Cancel();
            WaitPage(wizard, "ConfigureTotalizersAndInventoriesReturnToAutoModePage");
            WaitFor(() => ((StaticTextBlock)wizard.Controller.GetControl("MethodCancelled")).Visible, "back in auto and cancelled shown");

            Assert.Equal(8, DeviceValue("tot_inv_TB_blk_actual"));
        }

        [Fact]
        public void WriteTheDeviceRefusesGoesToTheBadStatusPage()
        {
            // a transmitter that has no totalizer command
            XDocument configuration = XDocument.Load(FFConfiguration);
            // Every command whose name starts with TOT_INV_CON_ is removed, so the totalizer
            // command cannot be written.
            configuration.Descendants("FFCommandDefinition").Where(c => ((string)c.Attribute("name")).StartsWith("TOT_INV_CON_")).Remove();
            string path = Path.Combine(Path.GetTempPath(), "FFConfiguration-no-TOT_INV_CON.xml");
            configuration.Save(path);
            // Replaced before any NewDevice call, so Launch's first NewDevice connects the DTM to
            // this transmitter.
            _Transmitter = new FFTransmitter(path, TestPackage.Log);

            MethodWizard wizard = Launch("StartAllTotalizersMethod");
            WaitPage(wizard, "StartTotal_EnableFlowPage");
            // The refused write sends Next to the bad status page instead of the started page.
            Next(wizard, "BadStatusAbortPage");
        }

        [Fact]
        public void BackShowsThePreviousPageAgain()
        {
            MethodWizard wizard = Launch("StartTotalizer3Method");
            WaitPage(wizard, "StartTotalizer_3_FlowPage");
            MethodPage first = wizard.CurrentPage;
            Next(wizard, "StartTotalizer_3_StartedFlowPage");
            // The current page is checked right after Back, with no wait.
            wizard.Back();

            Assert.Same(first, wizard.CurrentPage);
            Assert.False(wizard.IsFinished);
        }

        [Fact]
        public void WriteLockEnabledGoesToTheWriteLockPage()
        {
            NewDevice();
            // WRITE_LOCK is set before launch; the method is then expected to go to its write lock
            // page, where Finish ends it.
            _Transmitter.SetValue("WRITE_LOCK", "2");
            _Dtm.ExpireCache();
            MethodWizard wizard = Launch("ResetAllTotalizersMethod");
            WaitPage(wizard, "ResetTotal_WriteLockFlowPage");
            Finish(wizard);
        }
    }
}
