using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Network;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Returns fixed external pressure limits, scaled to the unit code read from PRESSURE_UNITS.
    /// </summary>
    public class ExternalPressureLimitsReadCommand : FFCommand
    {

        public FFConfiguration _Config;
        #region CommandBase Implementations.

        public ExternalPressureLimitsReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger) : base(dataSource, tag, config, logger)
        {
            _Config = config;
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode generalStatusCode = StatusCode.Good;
            ItemValueResult UNDERANGE_LIMIT_Read_Result = null;
            DiagnosticInfo UNDERANGE_LIMIT_Read_DiagInfo = null;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            Item itemToRead = itemsToRead.ToList().Where(N => !string.IsNullOrEmpty(N.Name)).FirstOrDefault();
            if (itemToRead == null || string.IsNullOrEmpty(itemToRead.Name)) { return generalStatusCode; }
            // Only the unit code comes from the device; the limits themselves are the constants
            // below.
            generalStatusCode = _DataSource.Read(context, new Item("PRESSURE_UNITS"), out UNDERANGE_LIMIT_Read_Result, out UNDERANGE_LIMIT_Read_DiagInfo);
            // A failed read or missing value returns that status with nothing in values.
            if (StatusCode.IsGood(generalStatusCode) && UNDERANGE_LIMIT_Read_Result != null && UNDERANGE_LIMIT_Read_Result.Value != null)
            {
                int l_status = -1;
                // A unit code that is not an integer returns Good with no value added.
                if (!int.TryParse(UNDERANGE_LIMIT_Read_Result.Value.ToString(), out l_status))
                {
                    _Log.Error("BlockModeStatusReadCommand :: Read : Failed to convert item value to integer type");
                    return generalStatusCode;
                }

                ItemValueResult returnValue = new ItemValueResult(itemToRead.Name);

                // Both limits are scaled by the same factor for each unit code. Code 1140 keeps
                // them unchanged. Example: code 1138 multiplies by 1013.2501, giving about -1500
                // and 10,000,000. Code 1137 gives about -1.5 and 10,000.
                double PressureLowerLimit_bar = -1.4803847539714035;
                double PressureUpperLimit_bar = 9869.2316931;

                // Some codes share a factor (e.g. 1141 to 1143, 1149 to 1151). Adding a unit means
                // adding a case that scales both limits.
                switch (l_status)
                {
                    case 1146:
                    case 1148:
                        PressureLowerLimit_bar *= 406.78250461;
                        PressureUpperLimit_bar *= 406.78250461;
                        break;
                    case 1155:
                    case 1156:
                        PressureLowerLimit_bar *= 29.9212583;
                        PressureUpperLimit_bar *= 29.9212583;
                        break;
                    case 1152:
                    case 1153:
                    case 1154:
                        PressureLowerLimit_bar *= 33.89854205;
                        PressureUpperLimit_bar *= 33.89854205;
                        break;
                    case 1151:
                        PressureLowerLimit_bar *= 10332.275548;
                        PressureUpperLimit_bar *= 10332.275548;
                        break;

                    case 1157:
                    case 1158:
                        PressureLowerLimit_bar *= 759.999952;
                        PressureUpperLimit_bar *= 759.999952;
                        break;

                    case 1141:
                    case 1142:
                    case 1143:
                        PressureLowerLimit_bar *= 14.695950254;
                        PressureUpperLimit_bar *= 14.695950254;
                        break;

                    case 1137:
                        PressureLowerLimit_bar *= 1.0132501;
                        PressureUpperLimit_bar *= 1.0132501;
                        break;

                    case 1136:
                    case 1138:
                        PressureLowerLimit_bar *= 1013.2501;
                        PressureUpperLimit_bar *= 1013.2501;
                        break;

                    case 1144:
                        PressureLowerLimit_bar *= 1033.2275548;
                        PressureUpperLimit_bar *= 1033.2275548;
                        break;
                    case 1145:
                        PressureLowerLimit_bar *= 1.0332275548;
                        PressureUpperLimit_bar *= 1.0332275548;
                        break;

                    case 1130:
                        PressureLowerLimit_bar *= 101325.01;
                        PressureUpperLimit_bar *= 101325.01;
                        break;
                    case 1133:
                        PressureLowerLimit_bar *= 101.32501;
                        PressureUpperLimit_bar *= 101.32501;
                        break;
                    case 1139:
                        PressureLowerLimit_bar *= 760.00006601;
                        PressureUpperLimit_bar *= 760.00006601;
                        break;

                    case 1140:
                        PressureLowerLimit_bar *= 1;
                        PressureUpperLimit_bar *= 1;
                        break;
                    case 33003:
                        PressureLowerLimit_bar *= 407.18935862722;
                        PressureUpperLimit_bar *= 407.18935862722;
                        break;

                    case 1132:
                        PressureLowerLimit_bar *= 0.10132501;
                        PressureUpperLimit_bar *= 0.10132501;
                        break;

                    case 1147:
                        PressureLowerLimit_bar *= 406.78250461;
                        PressureUpperLimit_bar *= 406.78250461;
                        break;

                    case 1149:
                    case 1150:
                        PressureLowerLimit_bar *= 10332.275548;
                        PressureUpperLimit_bar *= 10332.275548;
                        break;
                    case 1131:
                        PressureLowerLimit_bar *= 0.00010132501;
                        PressureUpperLimit_bar *= 0.00010132501;
                        break;
                    case 1134:
                        PressureLowerLimit_bar *= 101325010;
                        PressureUpperLimit_bar *= 101325010;
                        break;
                    case 1135:
                        PressureLowerLimit_bar *= 101325010000;
                        PressureUpperLimit_bar *= 101325010000;
                        break;
                    // Any code not listed leaves both limits at their unscaled values.
                }

                // Only the exact name "Pressure_Low_Limit" gets the lower limit. Every other item
                // name receives the upper limit.
                if (itemToRead.Name == "Pressure_Low_Limit")
                {
                    returnValue.Value = PressureLowerLimit_bar;
                }
                else
                {
                    returnValue.Value = PressureUpperLimit_bar;
                }

                values.Add(returnValue);
            }
            return generalStatusCode;
        }

        #endregion CommandBase Implementations.
    }
}
