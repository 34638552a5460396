/*
 * Reads derived status items joined through the package's FFConfiguration.xml and checks their
 * values against raw parameters seeded on the transmitter. Most tests seed one or two raw
 * parameters and read the derived item through a newly initialized FFDataSource, so each read goes
 * to the transmitter. One test reads a batch through the DTM's serialized Read instead, and one
 * unpacks an FFParameter directly to check bit positions in multi-byte words.
 */
using System;
using System.IO;
using System.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DTM5700FF;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Network;
using SOLRELIO.Util;
using Transmitter;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>
    /// 004's derived status commands, joined through the package's FFConfiguration.xml, read against
    /// the transmitter stand-in.
    /// </summary>
    public class FFCommandTests
    {
        /// <summary>
        /// A field initializer, so xUnit's new instance per test gives each test a transmitter
        /// holding only its own seeds.
        /// </summary>
        readonly FFTransmitter _Transmitter = new FFTransmitter(Path.Combine(TestPackage.Folder, "FFConfiguration.xml"), TestPackage.Log);

        /// <summary>Reads one item through a newly joined data source, so the read reaches the transmitter.</summary>
        object Read(string name)
        {
            var dataSource = new FFDataSource(new SOLRELIOContainer(new TypeLoader(TestPackage.Package, TestPackage.Log)) { Communication = _Transmitter }, TestPackage.Log);
            dataSource.Initialize(new DataSourceDefinition { ConfigurationPath = "FFConfiguration.xml" });
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnostics;
            dataSource.Read(new OperationContext(), new ItemCollection { new Item(name) }, out values, out diagnostics);
            // A read whose status is not Good fails the test here instead of returning its value.
            Assert.Equal(StatusCode.Good, values[name].StatusCode);
            return values[name].Value;
        }

        [Fact]
        public void TheDtmReadsTheDerivedStatusItemsOfADeviceWithItsDefaults()
        {
            string[] names = { "ResourceBlkModeStatus", "APMModeStatus", "MASS_FLOW_RATE_Variable_Status", "SimulationEnabled", "Pressure_Low_Limit", "DeviceStatus", "DeviceModeStatus" };
            string result, diagnostics;
            // The DTM is disposed after the read, and only the serialized result string is used
            // afterwards.
            using (var dtm = new Device5700FFDTM())
            {
                Assert.True(dtm.SetEnvironment("FT-101", new TestPackage.PlainFrame()));
                dtm.SetCommunication(_Transmitter);
                var items = new ItemCollection();
                items.AddItems(names);
                // The context and the items go in serialized, and the result comes back as a
                // string; 0 is asserted as the DTM's return value for the read.
                Assert.Equal(0, dtm.Read(Serializer<OperationContext>.Serialize(new OperationContext()), Serializer<ItemCollection>.Serialize(items), out result, out diagnostics));
            }
            var values = (ItemValueResultCollection)Serializer<ItemValueResultCollection>.Deserialize(result);
            // Compares the first four items as strings in the order of names, so reordering the
            // array changes which expectation each item meets.
            Assert.Equal(new[] { "8", "128", "1", "False" }, names.Take(4).Select(n => values[n].Value.ToString()));
            Assert.Equal(-21.756, Convert.ToDouble(values["Pressure_Low_Limit"].Value), 3); // -1.5 bar in psi, the default unit
            Assert.Equal("Good", values["DeviceStatus"].Value.ToString());
            Assert.Equal("False", values["DeviceModeStatus"].Value.ToString()); // measurement and device blocks are in Manual
        }

        [Theory]
        [InlineData("1142", -21.756)] // psia
        [InlineData("1136", -1500.0)] // hPa
        public void PressureLowLimitIsScaledToTheDevicesPressureUnit(string unit, double limit)
        {
            _Transmitter.SetValue("PRESSURE_UNITS", unit);
            // Compared to three decimal places, so the conversion from the -1.5 bar default is
            // checked to within 0.001 in each unit.
            Assert.Equal(limit, Convert.ToDouble(Read("Pressure_Low_Limit")), 3);
        }

        [Theory]
        [InlineData("APMModeStatus", "APM_transducer_block_actual", "132", 4)]
        [InlineData("ResourceBlkModeStatus", "rb_mode_blk_actual", "144", 16)]
        [InlineData("TotalInventoryModeStatus", "tot_inv_TB_blk_actual", "128", 128)]
        public void BlockModeStatusIsTheFirstModeBitOfAutoCascadeManualOos(string item, string actual, string bits, int mode)
        {
            // Worked from the data: 132 is 128 plus 4 and reads as 4, and 144 is 128 plus 16 and
            // reads as 16. 128 alone reads as 128, so a lower mode bit set beside 128 is reported
            // instead of 128.
            _Transmitter.SetValue(actual, bits);
            Assert.Equal(mode, Read(item));
        }

        [Theory]
        [InlineData("Density_Variable_Status", "DENSITY_Status", "76", 64)]
        [InlineData("WATERCUT_REF_Variable_Status", "WATERCUT_REF_Status", "28", 0)]
        public void ProcessVariableStatusIsTheQualityOfItsStatusByte(string item, string status, string value, int quality)
        {
            // The quality is the top two bits of the status byte. 76 is 0x4C, which masked with
            // 0xC0 gives 64; 28 is 0x1C, which has neither bit set and gives 0.
            _Transmitter.SetValue(status, value);
            Assert.Equal(quality, Read(item));
        }

        [Theory]
        [InlineData("FD_SIMULATE", "2")]
        [InlineData("SIMULATE_ALERT_CONDITION", "1")]
        public void SimulationIsEnabledByASwitchInItsActiveState(string simulation, string active)
        {
            // Either switch alone, seeded to its active value, makes SimulationEnabled true, where
            // the defaults read False in the DTM test.
            _Transmitter.SetValue(simulation, active);
            Assert.Equal(true, Read("SimulationEnabled"));
        }

        [Fact]
        public void ThePressureHighLimitIsScaledToThePressureUnit()
        {
            _Transmitter.SetValue("PRESSURE_UNITS", "1137"); // bar
            // The cast means the read must return a double, which is then compared to three
            // decimal places.
            Assert.Equal(10000, (double)Read("Pressure_High_Limit"), 3);
        }

        [Fact]
        public void DeviceStatusIsTheFirstActiveFieldDiagnosticAlert()
        {
            _Transmitter.SetValue("FD_MAINT_ACTIVE", "1");
            // Both a maintenance alert and a check alert are active, and the result is
            // FunctionCheck, so the check alert ranks ahead of maintenance.
            _Transmitter.SetValue("FD_CHECK_ACTIVE", "4");
            Assert.Equal("FunctionCheck", Read("DeviceStatus"));
        }

        [Theory]
        [InlineData(2, new byte[] { 0x01, 0x00 }, 8)]
        [InlineData(3, new byte[] { 0x80, 0x00, 0x00 }, 23)]
        [InlineData(4, new byte[] { 0x80, 0x00, 0x00, 0x00 }, 31)]
        public void ABitAboveTheLowByteOfAWideWordReadsTrue(int length, byte[] word, int bitPosition)
        {
            // The bytes are read most significant first. 0x01 0x00 is 0x0100, which has bit 8 set,
            // and a leading 0x80 in three or four bytes is bit 23 or bit 31.
            var parameter = new FFParameter("BIT", "Bit", length, TestPackage.Log) { BitPosition = bitPosition };
            parameter.Unpack(word);
            Assert.Equal(true, parameter.Value);
        }

        [Fact]
        public void DeviceModeStatusIsTrueWithEveryBlockItNamesInAuto()
        {
            // Setting both of these blocks to 8 turns the False seen with the defaults into true.
            _Transmitter.SetValue("measurement_tb_mode_blk_actual", "8");
            _Transmitter.SetValue("device_tb_block_actual", "8");
            Assert.Equal(true, Read("DeviceModeStatus"));
        }
    }
}
