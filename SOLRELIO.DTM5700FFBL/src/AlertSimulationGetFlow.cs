/*
 * Decides the next page of the alert simulation wizard from device features and a simulation
 * parameter. After ReadFeatures has read the write-lock and simulation-lock features, the write
 * lock alone sends the flow to the write-lock page. Without it, the simulation-lock feature picks
 * which parameter is read: FF_SIMULATION when the lock is off, FD_SIMULATE when it is on. Each
 * read's handler maps the returned text to a page name for the callback. A failed feature read is
 * logged and sent to the cancelled page.
 */
using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    public class AlertSimulationGetFlow : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">the logger</param>
        public AlertSimulationGetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// GetFlow for AlertSimulation Enable/Disable page
        /// </summary>
        /// <param name="callback">GetFlow Custom Callback</param>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readFeatureObj = new ReadFeatures(Controller, _Log);
            readFeatureObj.VerifyFeatureRead(
                new ResultCallback(resultCallback =>
                {
                    if (resultCallback)
                    {
                        if (Controller == null || Controller.Device == null)
                        {
                            _Log.Error("AlertSimulationGetFlow : OnNext: Controller Not Found, Controller is null", LogType.Application);
                            return;
                        }
                        // Only IsWriteLockEnabled diverts to the write-lock page here.
                        // IsPhysicalWriteLockEnabled is neither requested in the feature list nor
                        // checked.
                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("Alert_WriteLockFlowPage");
                        }
                        else
                        {
                            if (!Controller.Device.IsFeatureEnabled("IsSimulationLockEnabled"))
                            {
                                var itemCollection = new ItemCollection();
                                itemCollection.Add(new Item("FF_SIMULATION"));
                                // This read states online mode and normal priority explicitly,
                                // while the FD_SIMULATE read below passes a default
                                // OperationContext.
                                Controller.ReadAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, itemCollection, readResponse =>
                                {
                                    // Controller is checked again because the handler reads it
                                    // when the response arrives, not when the read was started.
                                    if (Controller == null)
                                        return;

                                    if (readResponse == null || readResponse.ResultCollection == null)
                                    {
                                        _Log.Error("AlertSimulationGetFlow :Read Response or ResultCollection is null", LogType.Application);
                                        return;
                                    }
                                    if (StatusCode.IsError(readResponse.Status))
                                    {
                                        _Log.Error("AlertSimulationGetFlow :Read Response or ResultCollection is null", LogType.Application);
                                        return;
                                    }
                                    // The result is looked up by name with FirstOrDefault. A
                                    // response without an FF_SIMULATION entry therefore yields
                                    // null, and the handler returns without calling back instead
                                    // of throwing.
                                    var itemValueResult = readResponse.ResultCollection.Where(RCB => RCB.Name == "FF_SIMULATION").FirstOrDefault();

                                    if (itemValueResult == null || itemValueResult.Value == null)
                                        return;
                                    // The test is on the string form, so only the text "1" goes to
                                    // the note page. Any other value, for example "0" or "2", goes
                                    // to the simulation-lock flow page.
                                    if (itemValueResult.Value.ToString() == "1") // If its a Enable
                                    {
                                        callback("AlertSimulationNotePage");
                                    }
                                    else // It is a Disable
                                    {
                                        callback("Alert_SimualtionLockFlowPage");
                                    }
                                });
                            }
                            else
                            {
                                var itemCollection = new ItemCollection();
                                itemCollection.Add(new Item("FD_SIMULATE"));
                                // This branch runs when the simulation lock is on, and it reads
                                // FD_SIMULATE instead of FF_SIMULATION.
                                Controller.ReadAsync(new OperationContext(), itemCollection, readResponse =>
                                {
                                    if (readResponse == null || readResponse.ResultCollection == null)
                                    {
                                        _Log.Error("AlertSimulationGetFlow :Read Response or ResultCollection is null", LogType.Application);
                                        return;
                                    }
                                    if (StatusCode.IsError(readResponse.Status))
                                    {
                                        _Log.Error("AlertSimulationGetFlow :Read Response or ResultCollection is null", LogType.Application);
                                        return;
                                    }
                                    // As above, a missing FD_SIMULATE entry or a null value ends
                                    // the handler with no callback.
                                    var itemValueResult = readResponse.ResultCollection.Where(RCB => RCB.Name == "FD_SIMULATE").FirstOrDefault();
                                    if (itemValueResult == null || itemValueResult.Value == null)
                                        return;
                                    string readValueStatus = itemValueResult.Value.ToString();
                                    // "1" goes to the note page and "2" goes to the disable flow.
                                    // Any other text, such as "0" or "3", matches neither branch,
                                    // so the handler ends without calling back.
                                    if (readValueStatus == "1") // If its a Enable
                                    {
                                        callback("AlertSimulationNotePage");
                                    }
                                    else if (readValueStatus == "2") // It is a Disable
                                    {
                                        callback("AlertSimulationDisableFlowPage");
                                    }

                                });
                            }
                        }
                    }
                    else
                    {
                        // When the features were not read, the error is logged and the cancelled
                        // page is passed on, so the wizard still gets a next page.
                        _Log.Error("AlertSimulationGetFlow::GetFLow(): Features not read.", LogType.Application);
                        callback("MethodCancelledPage");
                    }

                }), new List<string> { "IsWriteLockEnabled", "IsSimulationLockEnabled" });
        }
    }
}
