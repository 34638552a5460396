/*
 * Exercises the 5700FF DTM the way a frame uses it. Each test builds a new transmitter, hands the
 * DTM the recording container and that transmitter, then connects, validates, reads, writes,
 * downloads, registers or logs through the DTM's own entry points. Read and Write wrap single
 * items in serialized collections with a default OperationContext, so values travel through the
 * same serialized calls a frame makes. RecordingContainer keeps download results and error
 * messages in order, which lets the download tests check exactly what the frame was told. Tests
 * that need values fetched from the device again call ExpireCache before reading.
 */
using System.Collections.Generic;
using System.IO;
using Jigfdt.Fdt100;
using Microsoft.Win32;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.DTM5700FF;
using SOLRELIO.Util;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>The business object as the frame joins it: container, channel to the transmitter stand-in.</summary>
    public class DtmTests : System.IDisposable
    {
        /// <summary>Records what the DTM tells the frame.</summary>
        class RecordingContainer : IFdtContainer, IDtmEvents
        {
            /// <summary>
            /// Only OnDownloadFinished and OnErrorMessage add entries; the other callbacks just
            /// return true.
            /// </summary>
            public readonly List<string> Events = new List<string>();
            public bool SaveRequest(string systemTag) { return true; }
            public bool OnApplicationClosed(string invokeId) { return true; }
            public bool OnDownloadFinished(string invokeId, bool success) { Events.Add("download " + success); return true; }
            public bool OnUploadFinished(string invokeId, bool success) { return true; }
            public bool OnErrorMessage(string systemTag, string message) { Events.Add("error " + message); return true; }
        }

        readonly RecordingContainer _Frame = new RecordingContainer();
        readonly Device5700FFDTM _Dtm = new Device5700FFDTM();

        FFTransmitter NewTransmitter()
        {
            return new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);
        }

        /// <summary>
        /// The optional parameter is set on the transmitter before the DTM is joined to it. Start
        /// does not connect, so tests call Connect themselves where they need it.
        /// </summary>
        FFTransmitter Start(string parameter = null, string value = null)
        {
            FFTransmitter transmitter = NewTransmitter();
            if (parameter != null)
            {
                transmitter.SetValue(parameter, value);
            }
            Assert.True(_Dtm.SetEnvironment("FT-101", _Frame));
            _Dtm.SetCommunication(transmitter);
            return transmitter;
        }

        string Read(string name)
        {
            var items = new ItemCollection();
            items.AddItems(new[] { name });
            string result, diagnostics;
            // The read must return 0. The result is deserialized and the item's value is returned
            // as a string, so callers compare text such as "21.5".
            Assert.Equal(0, _Dtm.Read(Serializer<OperationContext>.Serialize(new OperationContext()), Serializer<ItemCollection>.Serialize(items), out result, out diagnostics));
            return ((ItemValueResultCollection)Serializer<ItemValueResultCollection>.Deserialize(result))[name].Value.ToString();
        }

        int Write(string name, object value)
        {
            var items = new ItemValueCollection { new ItemValue(name, value) };
            string results, diagnostics;
            // Write returns the DTM's status code without asserting it, so each test states the
            // code it expects.
            return _Dtm.Write(Serializer<OperationContext>.Serialize(new OperationContext()), Serializer<ItemValueCollection>.Serialize(items), out results, out diagnostics);
        }

        public void Dispose()
        {
            _Dtm.Dispose();
        }

        [Fact]
        public void RegisterAddsTheFdtCategoriesAndUnregisterRemovesThem()
        {
            // The test writes under HKEY_CLASSES_ROOT in the class's own CLSID key. After
            // ComRegister the category key holds three subkeys, one of them named by the
            // description of Protocols.SIGMA with the default value SIGMA. ComUnregister then
            // removes the whole CLSID key.
            string key = @"CLSID\{" + typeof(Device5700FFDTM).GUID + "}";
            Registry.ClassesRoot.CreateSubKey(key + @"\Implemented Categories").Close();
            Device5700FFDTM.ComRegister(@"HKEY_CLASSES_ROOT\" + key);
            using (RegistryKey categories = Registry.ClassesRoot.OpenSubKey(key + @"\Implemented Categories"))
            {
                Assert.Equal("SIGMA", categories.OpenSubKey(EnumUtility.GetEnumDescription(Protocols.SIGMA)).GetValue(""));
                Assert.Equal(3, categories.SubKeyCount);
            }
            Device5700FFDTM.ComUnregister(@"HKEY_CLASSES_ROOT\" + key);
            Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
        }

        [Fact]
        public void StartedDtmConnectsToAMatchingDevice()
        {
            Start();
            Assert.True(_Dtm.Connect());
            DeviceValidationResult result = _Dtm.ValidateDevice();
            Assert.Equal(DeviceValidity.Valid, result.Validity);
            // A matching device gives an empty ResourceId, and DtmState reads 1 after connecting.
            Assert.Equal(string.Empty, result.ResourceId);
            Assert.Equal("1", _Dtm.GetDTMData("DtmState"));
        }

        /// <summary>
        /// Revisions 0 and 3 still connect and validate as Valid but carry res_InvalidDevice.
        /// Manufacturer 42 is Invalid, and Connect returns false for it.
        /// </summary>
        [Theory]
        [InlineData("TRANSMITTER_SW_REV", "0", DeviceValidity.Valid, "res_InvalidDevice")]
        [InlineData("TRANSMITTER_SW_REV", "3", DeviceValidity.Valid, "res_InvalidDevice")]
        [InlineData("MANUFAC_ID", "42", DeviceValidity.Invalid, "res_InvalidDevice")]
        public void ValidationFlagsRevisionsOutOfRangeAndRefusesOtherVendors(string parameter, string value, DeviceValidity validity, string resourceId)
        {
            Start(parameter, value);
            Assert.Equal(validity == DeviceValidity.Valid, _Dtm.Connect());
            DeviceValidationResult result = _Dtm.ValidateDevice();
            Assert.Equal(validity, result.Validity);
            Assert.Equal(resourceId, result.ResourceId);
        }

        [Fact]
        public void WrittenValueIsReadBackFromTheDevice()
        {
            Start();
            Assert.Equal(0, Write("PM_REF_TEMP", 21.5f));
            // ExpireCache returns true, so the following read goes back to the device rather than
            // to the cached value.
            Assert.True(_Dtm.ExpireCache());
            Assert.Equal("21.5", Read("PM_REF_TEMP"));
        }

        [Fact]
        public void PrintRequestListsTheProcessVariablesWithTheirUnits()
        {
            FFTransmitter transmitter = Start("MFLOW", "1.5");
            transmitter.SetValue("MFLOW_UNIT", "253");
            transmitter.SetValue("MFLOW_SPECIAL_UNIT_STR", "lb/day");
            Assert.True(_Dtm.Connect());

            // The documentation text is compared exactly, one line per variable, each ending in a
            // newline.
            Assert.Equal("Mass flow: 1.5 Special\nMass flow cutoff: 0 lb/day\n", _Dtm.GetDocumentation(string.Empty));
        }

        [Fact]
        public void DownloadWritesTheDataSetToAReplacedDevice()
        {
            Start();
            Assert.True(_Dtm.Connect());
            // The first transmitter's write lands in the DTM's data set. The replacement starts
            // from its configuration file, so reading 1130 afterwards shows that the download
            // wrote the value.
            Assert.Equal(0, Write("PRESSURE_UNITS", 1130));
            FFTransmitter replacement = NewTransmitter();
            _Dtm.SetCommunication(replacement);

            Assert.True(_Dtm.DownloadRequest("dl"));

            // Exactly one frame event is recorded: a successful download.
            Assert.Equal(new[] { "download True" }, _Frame.Events);
            _Dtm.ExpireCache();
            Assert.Equal("1130", Read("PRESSURE_UNITS"));
        }

        [Fact]
        public void DownloadIsRefusedWhileABlockIsInAuto()
        {
            Start();
            Assert.True(_Dtm.Connect());
            // Writing 8 to the device block's target is enough for the DTM to refuse. The frame
            // gets the error message before the failed download result.
            Assert.Equal(0, Write("Device_tb_mode_blk_target", 8));

            _Dtm.DownloadRequest("dl");

            Assert.Equal(new[] { "error Transducer Measurement Block or Device Block is in Auto mode.", "download False" }, _Frame.Events);
        }

        [Fact]
        public void BlockModeStatusFollowsTheBlocksActualMode()
        {
            Start();
            // Before any write the status reads 16. After 8 is written to the measurement block's
            // target and the cache is expired, it reads 8.
            Assert.Equal("16", Read("MeasurementBlkModeStatus"));
            Assert.Equal(0, Write("measurementTB_mode_blk_target", 8));
            _Dtm.ExpireCache();
            Assert.Equal("8", Read("MeasurementBlkModeStatus"));
        }

        class Control : IDTM5700FFActiveXControl
        {
            /// <summary>
            /// This holds only the last notification, as the event name and parameter joined by a
            /// colon.
            /// </summary>
            public string Received;
            public void NotifyDTMBOEvent(string eventName, string eventParameter) { Received = eventName + ":" + eventParameter; }
            public bool Init(string invokeId, string functionCall, IDtm dtm) { return true; }
            public bool PrepareToRelease() { return true; }
            public void Dispose() { }
        }

        [Fact]
        public void DtmEventsReachRegisteredControls()
        {
            Start();
            var control = new Control();
            _Dtm.RegisterActiveX("ui", control);
            _Dtm.NotifyDTMEventToUI("DeviceState", "Online");
            Assert.Equal("DeviceState:Online", control.Received);
        }

        [Fact]
        public void UserInterfaceLogGoesToTheDtmLogFile()
        {
            Start();
            // A new GUID as the message lets the assertion find this run's entry rather than one
            // left in the log file by an earlier run.
            string marker = System.Guid.NewGuid().ToString();
            new DTM5700FFLogger(_Dtm).Error(marker, LogType.FileOnly);
            // The log file is expected in the user's local application data folder under 5700FF
            // DTM.
            string logFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "5700FF DTM", "DTM5700FF.log");
            Assert.Contains(marker, File.ReadAllText(logFile));
        }
    }
}
