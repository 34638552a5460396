/*
 * Checks, against an in-memory transmitter that reads the same configuration file, that a
 * Foundation Fieldbus data source converts each parameter type both ways, rejects values that
 * don't fit, and maps alert and block-error words onto single-bit items. Every Read and Write
 * helper call builds its own data source through Connect, so a read made after a write cannot be
 * answered from that write's cache and must reach the transmitter. Tests that need a broken reply
 * first replace a record with Store, then expect the status 5104 on the item. The type loader is
 * static and shared by all tests; the transmitter belongs to one test instance.
 */
using System;
using System.IO;
using System.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>
    /// FFDataSource joined, as the DTM joins it, to the communication channel of the transmitter
    /// stand-in; both read the package's FFConfiguration.xml.
    /// </summary>
    public class FFDataSourceTests
    {
        static readonly ITypeLoader Types = new TypeLoader(TestPackage.Package, TestPackage.Log);

        /// <summary>
        /// xUnit creates a new class instance for each test, so each test starts from the
        /// configuration's values and its Store calls reach no other test.
        /// </summary>
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);

        /// <summary>A newly joined data source: its item cache is empty, so its reads reach the transmitter.</summary>
        FFDataSource Connect()
        {
            var container = new SOLRELIOContainer(Types) { Communication = _Transmitter };
            var dataSource = new FFDataSource(container, TestPackage.Log);
            dataSource.Initialize(new DataSourceDefinition { ConfigurationPath = "FFConfiguration.xml" });
            return dataSource;
        }

        ItemValueResultCollection Read(params string[] names)
        {
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnostics;
            // The diagnostics are discarded; only the per-item values and statuses are checked.
            Connect().Read(new OperationContext(), new ItemCollection(names.Select(n => new Item(n))), out values, out diagnostics);
            return values;
        }

        ItemResultCollection Write(params ItemValue[] items)
        {
            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics;
            // Results come back one per item, so single-item callers take result [0].
            Connect().Write(new OperationContext(), new ItemValueCollection(items), out results, out diagnostics);
            return results;
        }

        [Fact]
        public void EachDataTypeIsWrittenToTheTransmitterAndReadBackWithItsType()
        {
            // One item per type. Some values sit beyond the next smaller type: 65000 is above
            // short's maximum, -70000 is below short's minimum and 4000000000 is above int's
            // maximum, so a narrowed conversion would show up on read-back.
            var written = new[]
            {
                new ItemValue("FLOW_DAMPING", 2.5f),
                new ItemValue("CM_EN", true),
                new ItemValue("ALERT_KEY", (byte)200),
                new ItemValue("TIME_ZONE_OFFSET", (sbyte)-5),
                new ItemValue("STRATEGY", (ushort)65000),
                new ItemValue("TEMP_CAL_OFFSET", (short)-1234),
                new ItemValue("POWER_ON_HOURS", 16000000u),
                new ItemValue("ZERO_DRIFT_COUNTS", -70000),
                new ItemValue("SENSOR_SERIAL_NUM", 4000000000u),
                new ItemValue("TOTAL_ADJUST", -123456789),
                new ItemValue("SENSOR_TAG", "FT-202"),
                new ItemValue("TAG_DESC", "Line 4 mass flow"),
                new ItemValue("CAL_DATE", new DateTime(2024, 5, 14, 10, 20, 30)),
                new ItemValue("DAILY_TOTAL_TIME", DateTime.Today.Add(new TimeSpan(6, 30, 15))),
                new ItemValue("SERVICE_CODE", "1A2B3C4D"),
            };
            Assert.All(Write(written), r => Assert.Equal(StatusCode.Good, r.StatusCode));

            ItemValueResultCollection read = Read(written.Select(i => i.Name).ToArray());
            foreach (ItemValue item in written)
            {
                Assert.Equal(StatusCode.Good, read[item.Name].StatusCode);
                // Checks the exact runtime type first, so a value that comes back widened or
                // converted reports a type mismatch and not just an unequal value.
                Assert.IsType(item.Value.GetType(), read[item.Name].Value);
                Assert.Equal(item.Value, read[item.Name].Value);
            }
        }

        [Fact]
        public void AValueThatDoesNotFitItsParameterIsNotWritten()
        {
            // 300 exceeds the Byte range of 0 to 255; each of these three writes runs on its own
            // new data source.
            Assert.Equal(StatusCode.Bad, Write(new ItemValue("ALERT_KEY", 300))[0].StatusCode); // a Byte
            Assert.Equal(StatusCode.Bad, Write(new ItemValue("TAG_DESC", new string('x', 40)))[0].StatusCode); // 32 characters at most
            Assert.Equal(StatusCode.Bad, Write(new ItemValue("SERVICE_CODE", "1G"))[0].StatusCode); // not hexadecimal
            // The refused writes must leave the transmitter's starting values in place.
            ItemValueResultCollection read = Read("ALERT_KEY", "TAG_DESC");
            Assert.Equal((byte)1, read["ALERT_KEY"].Value);
            Assert.Equal("Coriolis flow transmitter", read["TAG_DESC"].Value);
        }

        [Fact]
        public void ReadOnlyTypesAreReadFromTheTransmitterDefaults()
        {
            // These items are only read, so they show the values the transmitter starts with.
            ItemValueResultCollection read = Read("DEVICE_MODEL", "HW_SWITCHES", "SIMULATE_SWITCH");
            Assert.Equal("5700", read["DEVICE_MODEL"].Value);
            Assert.Equal((byte)8, read["HW_SWITCHES"].Value);
            Assert.Equal(true, read["SIMULATE_SWITCH"].Value);
        }

        [Fact]
        public void BitIndexViewsReadAndWriteSingleBitsOfTheBlockErrorWord()
        {
            ItemValueResultCollection before = Read("BLOCK_ERR_SIMULATION_ACTIVE", "BLOCK_ERR_OUT_OF_SERVICE");
            Assert.Equal(true, before["BLOCK_ERR_SIMULATION_ACTIVE"].Value);
            Assert.Equal(false, before["BLOCK_ERR_OUT_OF_SERVICE"].Value);

            // Both bits are changed in one Write call, in the opposite state to what the first
            // read found, so each view must read back exactly what was written to it.
            Assert.All(Write(new ItemValue("BLOCK_ERR_OUT_OF_SERVICE", true), new ItemValue("BLOCK_ERR_SIMULATION_ACTIVE", false)),
                r => Assert.Equal(StatusCode.Good, r.StatusCode));

            ItemValueResultCollection after = Read("BLOCK_ERR_SIMULATION_ACTIVE", "BLOCK_ERR_OUT_OF_SERVICE");
            Assert.Equal(false, after["BLOCK_ERR_SIMULATION_ACTIVE"].Value);
            Assert.Equal(true, after["BLOCK_ERR_OUT_OF_SERVICE"].Value);
        }

        [Fact]
        public void BitstringViewsSetOneAlertBitAndKeepTheOthers()
        {
            Assert.Equal(StatusCode.Good, Write(new ItemValue("ALERT_MAINTENANCE", true))[0].StatusCode);

            ItemValueResultCollection read = Read("ALERT_FAILED", "ALERT_CHECK", "ALERT_OFFSPEC", "ALERT_MAINTENANCE");
            // Compares the results by position, so it relies on them arriving in the order the
            // names were requested; only the bit that was written is true.
            Assert.Equal(new object[] { false, false, false, true }, read.Select(r => r.Value).ToArray());
        }

        [Fact]
        public void ABitIndexWriteToAWordThatCannotBeReadIsNotSent()
        {
            // The bit write first needs the word's current value; with the record cut to one byte
            // that read cannot succeed, and the write is expected to end with status 5104.
            _Transmitter.Store(1020, 0, new byte[1]); // BLOCK_ERR's record holds a 2-byte word
            Assert.Equal((StatusCode)5104, Write(new ItemValue("BLOCK_ERR_OUT_OF_SERVICE", true))[0].StatusCode);
        }

        [Fact]
        public void ABitstringWriteToAWordThatCannotBeReadIsNotSent()
        {
            _Transmitter.Store(1021, 0, new byte[1]); // ALERT_STATUS's record holds a 2-byte word
            Assert.Equal((StatusCode)5104, Write(new ItemValue("ALERT_MAINTENANCE", true))[0].StatusCode);
        }

        [Fact]
        public void DeviceStatusIsTheActiveAlertOfFirstPriority()
        {
            ItemValueResult good = Read("DEVICE_STATUS")[0];
            Assert.Equal("Good", good.Value);
            Assert.Equal(StatusCode.Good, good.StatusCode);

            // With both the maintenance and the out-of-specification alerts active, the status
            // names out-of-specification, so that alert outranks maintenance.
            Write(new ItemValue("ALERT_MAINTENANCE", true), new ItemValue("ALERT_OFFSPEC", true));
            Assert.Equal("OutOfSpecification", Read("DEVICE_STATUS")[0].Value);
        }

        [Fact]
        public void AReplyTooShortForItsParametersIsStatus5104()
        {
            _Transmitter.Store(1001, 0, new byte[2]); // FLOW_DAMPING's record holds a 4-byte float
            Assert.Equal((StatusCode)5104, Read("FLOW_DAMPING")[0].StatusCode);
        }

        [Fact]
        public void AnItemNoCommandHoldsIsNeitherReadNorWritten()
        {
            // An unknown name gives a null value with status 5100 on read, and the same status on
            // write.
            ItemValueResult read = Read("NO_SUCH_ITEM")[0];
            Assert.Null(read.Value);
            Assert.Equal((StatusCode)5100, read.StatusCode);
            Assert.Equal((StatusCode)5100, Write(new ItemValue("NO_SUCH_ITEM", 1))[0].StatusCode);
        }
    }
}
