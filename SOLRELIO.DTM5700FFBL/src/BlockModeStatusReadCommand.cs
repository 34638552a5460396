/*
 * Turns a read request for one named block-mode item into a read of a device parameter, then
 * reduces the raw mode bitmask to a single mode value. Read maps the item name to a parameter name
 * through a fixed switch and reads that parameter through the inherited data source. It then sets
 * the result to the first mode bit found in a fixed priority order. The caller gets back the
 * status of the device read, so a good status does not by itself mean a value was added.
 */
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Data;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Core;
using SOLRELIO.Network;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    public class BlockModeStatusReadCommand : FFCommand
    {
        /// <summary>
        /// Holds the configuration passed to the constructor; Read does not use it.
        /// </summary>
        public FFConfiguration _Config;

        #region Constructors
        public BlockModeStatusReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            _Config = config;
        }
        #endregion

        #region FFCommand Overrides

        public override StatusCode Read(Common.OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            var valueResult = StatusCode.Bad;
            ItemValueResult result = null;
            DiagnosticInfo info = null;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();
            string block = string.Empty;

            // Only the first item with a non-empty name is handled; any later items in the
            // collection get no result.
            var item = itemsToRead.ToList().Where(N => !string.IsNullOrEmpty(N.Name)).FirstOrDefault();
            if (item == null || string.IsNullOrEmpty(item.Name))
            {
                _Log.Error("BlockModeStatusReadCommand :: Read : Block item name is null");
                return valueResult;
            }
            switch (item.Name)
            {
                case "MeasurementBlkModeStatus":
                    block = "measurement_tb_mode_blk_actual";
                    break;
                case "ResourceBlkModeStatus":
                    block = "rb_mode_blk_actual";
                    break;
                case "DeviceTBModeStatus":
                    block = "device_tb_block_actual";
                    break;
                case "TotalInventoryModeStatus":
                    block = "tot_inv_TB_blk_actual";
                    break;
                case "MeterVerificationModeStatus":
                    block = "MV_TB_blk_actual";
                    break;
                case "PetroleumMeasurementModeStatus":
                    block = "PM_transducer_blk_actual";
                    break;
                case "ConcentrationMeasurementModeStatus":
                    block = "CM_transducer_blk_actual";
                    break;
                case "APMModeStatus":
                    block = "APM_transducer_block_actual";
                    break;
            }
            // A name not listed in the switch leaves block empty, so the method returns Bad
            // without calling the data source and with both output collections empty.
            if (string.IsNullOrEmpty(block))
            {
                return valueResult;
            }
            valueResult = _DataSource.Read(context, new Item(block), out result, out info);
            if (StatusCode.IsGood(valueResult))
            {
                short intValue = -1;
                // The raw value is parsed from its string form, so a non-numeric value or one
                // outside the short range (-32768 to 32767) fails here; the good read status is
                // still returned, with no value added.
                if (!short.TryParse(result.Value.ToString(), out intValue))
                {
                    _Log.Error("BlockModeStatusReadCommand :: Read : Failed to convert item value to integer type");
                    return valueResult;
                }
                var value = new ItemValueResult(item.Name);
                // Bits are tested in the order 0x08, 0x04, 0x10, then 0x80, and the first one set
                // wins. A raw 0x0C (12) has both 8 and 4 set, so 8 is reported; for 0x14 (20), 4
                // is reported ahead of 16.
                if ((intValue & 0x0008) == 0x0008)
                {
                    value.Value = 8; //AUTO
                }
                else if ((intValue & 0x0004) == 0x0004)
                {
                    value.Value = 4; // Manual
                }
                else if ((intValue & 0x0010) == 0x0010)
                {
                    value.Value = 16; // OOS
                }
                else if ((intValue & 0x0080) == 0x0080)
                {
                    value.Value = 128; // Target
                }
                else
                {
                    // When none of the four bits is set, only an error is logged, and the item is
                    // still added below with no value assigned in this method.
                    _Log.Error(string.Format("BlockModeStatusReadCommand::Read: Failed to set Block Mode Status"));
                }

                values.Add(value);
            }

            return valueResult;
        }

        #endregion
    }
}
