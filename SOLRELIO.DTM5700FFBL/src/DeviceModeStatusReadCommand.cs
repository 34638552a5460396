/*
 * Answers a read of one item with true or false, telling whether a group of device mode values all
 * have the automatic mode bits set. The item name picks an expression definition in the
 * configuration's ExpressionSection. Its child state definitions, taken in ascending priority,
 * each name items to read from the data source. CheckModeStatus parses those values and tests each
 * against the ModeAuto mask. A read error or a missing value ends the read with false and
 * BadInternalServerFault.
 */
using System;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class DeviceModeStatusReadCommand : FFCommand
    {
        public FFConfiguration _Config;


        public DeviceModeStatusReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger)
            : base(dataSource, tag, config, logger)
        {
            this._Config = config;
        }

        /// <summary>
        /// Only the first requested item is used, and its name is both the configuration key and
        /// the name of the single result. If the section or definition is missing, values stays
        /// empty and Good is returned.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            var statusCode = StatusCode.Good;

            // Create output objects
            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            var deviceStateItems = new ItemCollection { };
            Section configSections = _Config.GetSection("ExpressionSection");
            if (configSections != null)
            {
                var itemId = itemsToRead.FirstOrDefault().Name;

                var et = configSections.GetElement(itemId) as ExprCommandDefinition;

                var result = new ItemValueResult(itemId);

                if (et != null)
                {
                    // Cast throws InvalidCastException if any child is not a device state
                    // definition.
                    var deviceState = et.GetChildren().Cast<FFDeviceStateDefinition>();

                    // Each state overwrites the previous result, so the last state in priority
                    // order that names any items decides the final value.
                    foreach (var state in deviceState.OrderBy(p => p.Priority))
                    {
                        deviceStateItems.Clear();
                        foreach (var confElement in state.GetChildren())
                        {
                            var itemDef = (ItemDefinition)confElement;
                            var item = new Item(itemDef.Name);
                            deviceStateItems.Add(item);
                        }

                        if (deviceStateItems.Count > 0)
                        {
                            var lResult = new ItemValueResultCollection();
                            // The data source's diagnostics replace the collection created above.
                            statusCode = _DataSource.Read(new OperationContext(), deviceStateItems, out lResult, out diagnosticInfo);
                            if (StatusCode.IsError(statusCode))
                            {
                                // Return the status code 
                                var errorResult = new ItemValueResult(itemId);
                                errorResult.Value = false;
                                errorResult.StatusCode = StatusCode.BadInternalServerFault;
                                values.Add(errorResult);
                                return statusCode;
                            }

                            foreach (var item in deviceStateItems)
                            {
                                // A missing or null value fails the whole read. The returned
                                // status is the read's own non-error code, so the failure shows
                                // only in the item result.
                                if (!lResult.Contains(item.Name) || lResult[item.Name].Value == null)
                                {
                                    // Return the status code 
                                    _Log.Error("DeviceModeStatusReadCommand::Read:Failed to parse the data in resultCollection");
                                    var errorResult = new ItemValueResult(itemId);
                                    errorResult.Value = false;
                                    errorResult.StatusCode = StatusCode.BadInternalServerFault;
                                    values.Add(errorResult);
                                    return statusCode;
                                }
                            }

                            result.StatusCode = StatusCode.Good;
                            
                            var stats = CheckModeStatus(lResult);
                            if (stats == true)
                            {
                                result.Value = true;
                            }
                            else
                            {
                                result.Value = false;
                            }
                        }
                    }
                    // The result is added once, after the loop. If no state named any items, it is
                    // added without a value or status being set here.
                    values.Add(result);
                }
            }
            return statusCode;
        }


        /// <summary>
        /// Returns true only if every value parses as an integer with all ModeAuto bits set. Extra
        /// bits don't matter, and an empty collection gives true. A value that fails to parse is
        /// logged and gives false.
        /// </summary>
        public bool CheckModeStatus(ItemValueResultCollection resultCollection)
        {
            foreach (var item in resultCollection)
            {
                int status;
                var bParse = int.TryParse(item.Value.ToString(), out status);
                if (bParse == true)
                {
                    // Masking keeps only the ModeAuto bits, so the test needs all of them set, not
                    // just one.
                    if ((status & DTM5700FFConstants.ModeAuto) != DTM5700FFConstants.ModeAuto)
                    {
                        return false;
                    }
                }
                else
                {
                    _Log.Error(string.Format("DeviceModeStatusReadCommand::CheckModeStatus:Failed to convert {0} to int",item.Value.ToString()));
                    return false;
                }
            }
            return true;
        }
    }
}
