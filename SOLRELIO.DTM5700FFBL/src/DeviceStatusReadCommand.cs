/*
 * Reports a device's overall diagnostic state as one text value. It reads four FD_*_ACTIVE flags
 * from the data source in a single call, walks the results in order, and maps the first set flag
 * to "Failed", "FunctionCheck", "OutOfSpecification" or "Maintanance", giving "Good" when none is
 * set. Every value is filed under the name of the first requested item. A failed read still yields
 * a value, "Good" marked Uncertain, alongside the error code. The parsed flags live in instance
 * fields, so they keep the previous call's values between reads.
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
    public class DeviceStatusReadCommand : FFCommand
    {

        public FFConfiguration _Config;

        /// <summary>
        /// Last parsed value of each flag, written by TryParse during Read. TryParse leaves zero
        /// here when the text does not parse, and a field whose item does not come back keeps its
        /// earlier value.
        /// </summary>
        uint _IsFailedActive = 0;
        uint _IsOffSpecActive = 0;
        uint _IsMainAlertActive = 0;
        uint _IsFCCheckActive = 0;

        #region CommandBase Implementations.

        public DeviceStatusReadCommand(IDataSource dataSource, FFCommandDefinition tag, FFConfiguration config, ILogger logger) : base(dataSource, tag, config, logger)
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

            // Only the first requested item's name is used, and every value added below goes out
            // under this name, whatever else was requested.
            string itemName = itemsToRead.FirstOrDefault().Name;
            var deviceControl = new ItemCollection();
            deviceControl.Clear();
            var itemList = new string[] { "FD_FAIL_ACTIVE", "FD_CHECK_ACTIVE", "FD_OFFSPEC_ACTIVE", "FD_MAINT_ACTIVE" };
            deviceControl.AddItems(itemList);
            if (deviceControl.Count > 0)
            {
                var deviceResults = new ItemValueResultCollection();
                // The read runs with a fresh OperationContext rather than the caller's context,
                // and its diagnostics replace the empty collection created above.
                generalStatusCode = _DataSource.Read(new OperationContext(), deviceControl, out deviceResults, out diagnosticInfo);
                // On a failed read the caller still gets one value, "Good" with Uncertain status,
                // while the error code itself becomes the method result.
                if (StatusCode.IsError(generalStatusCode))
                {
                    var returnValue = new ItemValueResult(itemName);
                    returnValue.Value = "Good";
                    returnValue.StatusCode = StatusCode.Uncertain;
                    values.Add(returnValue);

                    return generalStatusCode;
                }
                var anyFlagActive = false;

                // Results are checked in the order the data source returns them, and the first
                // active flag ends the method, so that order decides which state wins. For
                // example, FD_FAIL_ACTIVE "0" followed by FD_CHECK_ACTIVE "1" gives
                // "FunctionCheck".
                foreach (ItemValueResult item in deviceResults)
                {
                    if (item.Name == "FD_FAIL_ACTIVE")
                    {
                        // A value that does not parse as an unsigned integer, such as "-1" or
                        // "True", counts as not active and moves on to the next result.
                        var parsed = UInt32.TryParse(item.Value.ToString(), out _IsFailedActive);
                        if ((parsed == false) || ((_IsFailedActive == 0)))
                        {
                            continue;
                        }
                        else
                        {
                            anyFlagActive = true;
                            var returnValue = new ItemValueResult(itemName);
                            returnValue.Value = "Failed";
                            returnValue.StatusCode = StatusCode.Good;
                            values.Add(returnValue);
                            return generalStatusCode;
                        }



                    }
                    if (item.Name == "FD_CHECK_ACTIVE")
                    {
                        var parsed = UInt32.TryParse(item.Value.ToString(), out _IsFCCheckActive);
                        if ((parsed == false) || ((_IsFCCheckActive == 0)))
                        {
                            continue;
                        }
                        else
                        {
                            anyFlagActive = true;
                            var returnValue = new ItemValueResult(itemName);
                            returnValue.Value = "FunctionCheck";
                            returnValue.StatusCode = StatusCode.Good;
                            values.Add(returnValue);
                            return generalStatusCode;
                        }



                    }
                    if (item.Name == "FD_OFFSPEC_ACTIVE")
                    {
                        var parsed = UInt32.TryParse(item.Value.ToString(), out _IsOffSpecActive);
                        if ((parsed == false) || ((_IsOffSpecActive == 0)))
                        {
                            continue;
                        }
                        else
                        {
                            anyFlagActive = true;
                            var returnValue = new ItemValueResult(itemName);
                            returnValue.Value = "OutOfSpecification";
                            returnValue.StatusCode = StatusCode.Good;
                            values.Add(returnValue);
                            return generalStatusCode;
                        }



                    }
                    if (item.Name == "FD_MAINT_ACTIVE")
                    {
                        var parsed = UInt32.TryParse(item.Value.ToString(), out _IsMainAlertActive);
                        if ((parsed == false) || ((_IsMainAlertActive == 0)))
                        {
                            continue;
                        }
                        else
                        {
                            anyFlagActive = true;
                            var returnValue = new ItemValueResult(itemName);
                            returnValue.Value = "Maintanance";
                            returnValue.StatusCode = StatusCode.Good;
                            values.Add(returnValue);
                            return generalStatusCode;
                        }



                    }
                    {
                        // Each branch above either continues or returns, so this block is reached
                        // only for a result whose name is none of the four flags. It reports
                        // "Good" without looking at any later results.
                        var returnValue = new ItemValueResult(itemName);
                        returnValue.Value = "Good";
                        returnValue.StatusCode = StatusCode.Good;
                        values.Add(returnValue);
                        return generalStatusCode;
                    }

                }
                // anyFlagActive is only set just before a return, so this always runs once the loop ends:
                // every flag was zero or unparsable, or there were no results.
                if (anyFlagActive == false)
                {
                    var returnValue = new ItemValueResult(itemName);
                    returnValue.Value = "Good";
                    returnValue.StatusCode = StatusCode.Good;
                    values.Add(returnValue);
                    return generalStatusCode;
                }
            }

            // Reached only when the item list built above is empty, and then no value is added.
            return generalStatusCode;
        }

        #endregion CommandBase Implementations.
    }
}
