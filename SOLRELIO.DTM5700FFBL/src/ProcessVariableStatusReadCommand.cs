/*
 * Turns a request for one of a fixed set of "*_Variable_Status" items into a read of the matching
 * "*_Status" item. It reduces the raw status number to 0, 64 or 1, based on the two bits selected
 * by mask 0xC0. The first requested item with a non-empty name chooses the mapping, and the result
 * is filed under that requested name. An unknown name, a null result or a value that is not a
 * 16-bit integer ends the call with no value and the current status code, so a good code can come
 * back with an empty values collection.
 */
using System;
using System.Linq;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;


namespace SOLRELIO.DTM5700FFBL
{
    public class ProcessVariableStatusReadCommand : FFCommand
    {

        public FFConfiguration _Config;

        #region CommandBase Implementations.

        public ProcessVariableStatusReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger) : base(dataSource, tag, config, logger)
        {
            _Config = config;
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode generalStatusCode = StatusCode.Good;
            ItemValueResult MODE_BLK_TARGET_Read_Result = null;
            DiagnosticInfo MODE_BLK_TARGET_Read_DiagInfo = null;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            string RequestItemName = string.Empty;
            // Items with empty names are skipped, so a blank first entry does not hide a named one
            // behind it. Only the first named item is answered.
            Item itemToRead = itemsToRead.ToList().Where(N => !string.IsNullOrEmpty(N.Name)).FirstOrDefault();
            if (itemToRead == null || string.IsNullOrEmpty(itemToRead.Name)) { return generalStatusCode; }
            // Every case removes "_Variable" from the requested name, except
            // "Density_Variable_Status", which maps to the upper-case "DENSITY_Status". Names are
            // compared case-sensitively, so any other spelling falls through and leaves
            // RequestItemName empty.
            switch (itemToRead.Name)
            {
                case "MASS_FLOW_RATE_Variable_Status":
                    RequestItemName = "MASS_FLOW_RATE_Status";
                    break;
                case "VOLUME_FLOW_RATE_Variable_Status":
                    RequestItemName = "VOLUME_FLOW_RATE_Status";
                    break;
                case "Density_Variable_Status":
                    RequestItemName = "DENSITY_Status";
                    break;
                case "GSV_VOL_FLOW_Variable_Status":
                    RequestItemName = "GSV_VOL_FLOW_Status";
                    break;
                case "TEMPERATURE_Variable_Status":
                    RequestItemName = "TEMPERATURE_Status";
                    break;
                case "TEMPERATURE_COMP_Variable_Status":
                    RequestItemName = "TEMPERATURE_COMP_Status";
                    break;
                case "PRESSURE_COMP_Variable_Status":
                    RequestItemName = "PRESSURE_COMP_Status";
                    break;
                case "PM_CORR_DENSITY_Variable_Status":
                    RequestItemName = "PM_CORR_DENSITY_Status";
                    break;
                case "PM_CORR_VOL_FLOW_Variable_Status":
                    RequestItemName = "PM_CORR_VOL_FLOW_Status";
                    break;
                case "PM_CTPL_Variable_Status":
                    RequestItemName = "PM_CTPL_Status";
                    break;
                case "PM_AVG_CORR_DENSITY_Variable_Status":
                    RequestItemName = "PM_AVG_CORR_DENSITY_Status";
                    break;
                case "PM_AVG_CORR_TEMP_Variable_Status":
                    RequestItemName = "PM_AVG_CORR_TEMP_Status";
                    break;
                case "CM_STD_VOL_FLOW_Variable_Status":
                    RequestItemName = "CM_STD_VOL_FLOW_Status";
                    break;
                case "CM_NET_MASS_FLOW_Variable_Status":
                    RequestItemName = "CM_NET_MASS_FLOW_Status";
                    break;
                case "CM_CONC_Variable_Status":
                    RequestItemName = "CM_CONC_Status";
                    break;
                case "CM_NET_VOL_FLOW_Variable_Status":
                    RequestItemName = "CM_NET_VOL_FLOW_Status";
                    break;
                case "CM_SPEC_GRAV_Variable_Status":
                    RequestItemName = "CM_SPEC_GRAV_Status";
                    break;
                case "DRIVE_GAIN_Variable_Status":
                    RequestItemName = "DRIVE_GAIN_Status";
                    break;
                case "FLOW_VELOCITY_Variable_Status":
                    RequestItemName = "FLOW_VELOCITY_Status";
                    break;
                case "GAS_VOID_FRACTION_Variable_Status":
                    RequestItemName = "GAS_VOID_FRACTION_Status";
                    break;
                case "CM_REF_DENS_Variable_Status":
                    RequestItemName = "CM_REF_DENS_Status";
                    break;
                case "NET_OIL_FLOW_LINE_Variable_Status":
                    RequestItemName = "NET_OIL_FLOW_LINE_Status";
                    break;
                case "WATER_FLOW_LINE_Variable_Status":
                    RequestItemName = "WATER_FLOW_LINE_Status";
                    break;
                case "NET_OIL_FLOW_REF_Variable_Status":
                    RequestItemName = "NET_OIL_FLOW_REF_Status";
                    break;
                case "NET_WATER_FLOW_REF_Variable_Status":
                    RequestItemName = "NET_WATER_FLOW_REF_Status";
                    break;
                case "OIL_DENSITY_LINE_SGU_Variable_Status":
                    RequestItemName = "OIL_DENSITY_LINE_SGU_Status";
                    break;
                case "OIL_DENSITY_LINE_API_Variable_Status":
                    RequestItemName = "OIL_DENSITY_LINE_API_Status";
                    break;
                case "WATERCUT_LINE_Variable_Status":
                    RequestItemName = "WATERCUT_LINE_Status";
                    break;
                case "WATERCUT_REF_Variable_Status":
                    RequestItemName = "WATERCUT_REF_Status";
                    break;


            }
            // No mapping matched, so nothing is read and no value is returned.
            if (string.IsNullOrEmpty(RequestItemName)) { return generalStatusCode; }
            // The data source's code becomes the method result. If that code is not good, the
            // method returns it with values still empty.
            generalStatusCode = _DataSource.Read(context, new Item(RequestItemName), out MODE_BLK_TARGET_Read_Result, out MODE_BLK_TARGET_Read_DiagInfo);
            if (StatusCode.IsGood(generalStatusCode))
            {
                // The starting value of 1 never reaches the result: TryParse overwrites it, and a
                // failed parse returns before it is used.
                short l_status = 1;

                // These early returns keep the good read code, so the caller sees success with no
                // value, and the log entry is the only record.
                if (MODE_BLK_TARGET_Read_Result == null || MODE_BLK_TARGET_Read_Result.Value == null )
                {
                    _Log.Error("ProcessVariableStatusReadCommand :: Read : itemValue or Value is Null");
                    return generalStatusCode;
                }  


                // Values outside -32768..32767 fail here and return no value. A negative value
                // such as -1 has all bits set, so it masks to 0xC0 and reports 1.
                if (!Int16.TryParse(MODE_BLK_TARGET_Read_Result.Value.ToString(), out l_status))
                {
                    _Log.Error("ProcessVariableStatusReadCommand :: Read : Failed to convert item value to integer type");
                    return generalStatusCode;
                }


                ItemValueResult returnValue = new ItemValueResult(itemToRead.Name);
                // Only bits 6 and 7 count. For example, 0x1C (28) masks to 0x00 and gives 0, 0x4C
                // (76) masks to 0x40 and gives 64, and 0x80 or 0xC0 (128, 192) gives 1, which also
                // writes a message through _Log.Error.
                if ((l_status & 0xC0) == 0x00) { returnValue.Value = 0; }
                else if ((l_status & 0xC0) == 0x40) { returnValue.Value = 64; }
                else { returnValue.Value = 1; _Log.Error(string.Format("ProcessVariableStatusReadCommand:: Read : Mode Block Status is Good")); }
                values.Add(returnValue);

            }
            return generalStatusCode;
        }

        #endregion CommandBase Implementations.
    }
}
