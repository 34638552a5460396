/*
 * Reports whether simulation is on. It reads SIMULATE_ALERT_CONDITION, PROC_VAR_SIMULATION and
 * FD_SIMULATE in one call and answers true if any of them shows its active value, otherwise false,
 * under the name of the first named request item. Every result must have a good status and parse
 * as an integer, and the first one that does not ends the call with no value added.
 */
using System.Linq;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Util;
using SOLRELIO.Network;
using SOLRELIO.Data;
using SOLRELIO.Common;


namespace SOLRELIO.DTM5700FFBL
{
    public class SimulationEnabledReadCommand : FFCommand
    {

        public FFConfiguration _Config;
        #region CommandBase Implementations.

        public SimulationEnabledReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger) : base(dataSource, tag, config, logger)
        {
            _Config = config;
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode generalStatusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            bool isSimulate = false;
            Item itemToRead = itemsToRead.ToList().Where(N => !string.IsNullOrEmpty(N.Name)).FirstOrDefault();
            if (itemToRead == null || string.IsNullOrEmpty(itemToRead.Name)) { return generalStatusCode; }
            var simulateEnabled = new ItemCollection();
            simulateEnabled.Add(new Item("SIMULATE_ALERT_CONDITION"));
            simulateEnabled.Add(new Item("PROC_VAR_SIMULATION"));
            simulateEnabled.Add(new Item("FD_SIMULATE"));
            var itemValues = new ItemValueResultCollection();
            generalStatusCode = _DataSource.Read(context, simulateEnabled, out itemValues, out diagnosticInfo);
            if (StatusCode.IsGood(generalStatusCode))
            {
                int l_status = 0;
                if (itemValues != null)
                {
                    foreach (ItemValueResult valueResult in itemValues)
                    {
                        // A per-item status that is not good becomes the method result and ends
                        // the call with values empty.
                        if (!StatusCode.IsGood(valueResult.StatusCode))
                        {
                            _Log.Error($"SimulationEnabledReadCommand::Read: Error while reading the item");
                            isSimulate = true;
                            generalStatusCode = valueResult.StatusCode;
                            var value_result_1 = new ItemValueResult(itemToRead.Name);
                            value_result_1.Value = false;
                            return generalStatusCode;

                        }
                        // A parse failure returns the still-good read code with values empty, and
                        // only the log records it.
                        if (!int.TryParse(valueResult.Value.ToString(), out l_status))
                        {
                            _Log.Error("BlockModeStatusReadCommand :: Read : Failed to convert item value to integer type");
                            return generalStatusCode;
                        }
                        // && binds tighter than ||, so this reads as (not FD_SIMULATE and value 1)
                        // or (FD_SIMULATE and value 2). PROC_VAR_SIMULATION 1 sets simulation,
                        // FD_SIMULATE 1 does not, and FD_SIMULATE 2 does. The flag is never
                        // cleared, so the loop still checks the remaining items for good status
                        // and parsing.
                        if (valueResult.Name != "FD_SIMULATE" && l_status == 1 || valueResult.Name == "FD_SIMULATE" && l_status == 2) { isSimulate = true; }
                    }

                    if (isSimulate)
                    {
                        var result1 = new ItemValueResult(itemToRead.Name);
                        result1.Value = true;
                        values.Add(result1);
                        return generalStatusCode;
                    }
                    else
                    {
                        var result2 = new ItemValueResult(itemToRead.Name);
                        result2.Value = false;
                        values.Add(result2);
                        return generalStatusCode;
                    }
                }

            }
            // Reached when the read is not good or returns a null collection, and then no value is
            // added.
            return generalStatusCode;
        }

        #endregion CommandBase Implementations.
    }
}
