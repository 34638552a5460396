/*
 * Decides which page the alert-condition wizard shows next. It first has ReadFeatures read the two
 * write-lock features. If either feature is on, the flow goes to the write-lock page. Otherwise it
 * reads SIMULATE_ALERT_CONDITION from the device, and the read's response handler hands a page
 * name to the callback: the simulation note page for 0, the disable flow page for any other
 * number. If the device is missing, the read fails or the value cannot be parsed, the callback is
 * never called and no page is chosen.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    public class AlertConditionGetFlow : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">the logger</param>
        public AlertConditionGetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// GetFlow for AlertCondition Enable/Disable page
        /// </summary>
        /// <param name="callback">GetFlow Custom Callback</param>
        public override void GetFlow(GenericCallback callback)
        {
            // The list given as the last argument names the features to be read, and it matches
            // the two write-lock features tested inside the lambda.
            ReadFeatures readFeatureObj = new ReadFeatures(Controller, _Log);
            readFeatureObj.VerifyFeatureRead(
                new ResultCallback(resultCallback =>
                {
                    // When the features were not read, nothing is logged and the callback is not
                    // invoked.
                    if (resultCallback)
                    {
                        if (Controller == null || Controller.Device == null)
                        {
                            _Log.Error("AlertConditionGetFlow : OnNext: Controller Not Found, Controller is null", LogType.Application);
                            return;
                        }
                        // Either lock routes to the write-lock page. Execution stops here,
                        // so the read below does not run.
                        if ((Controller.Device.IsFeatureEnabled("IsWriteLockEnabled")) || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                        {
                            callback("Alert_WriteLockFlowPage");
                            return;
                        }
                        var itemCollection = new ItemCollection();
                        itemCollection.Add(new Item("SIMULATE_ALERT_CONDITION"));
                        // The page choice happens only inside this response handler, after the
                        // value has come back from the device.
                        Controller.ReadAsync(new OperationContext(), itemCollection, readResponse =>
                        {
                            if (readResponse == null || readResponse.ResultCollection == null)
                            {
                                _Log.Error("AlertConditionGetFlow :Read Response or ResultCollection is null", LogType.Application);
                                return;
                            }
                            if (StatusCode.IsError(readResponse.Status))
                            {
                                _Log.Error("AlertConditionGetFlow :Read Response or ResultCollection is null", LogType.Application);
                                return;
                            }
                            short simmulationLockValue;
                            // The value is turned into text and parsed as a short. For example,
                            // "0" gives 0 and "1" gives 1, while text such as "1.5" or "40000"
                            // makes TryParse fail, and the handler then returns without calling
                            // back.
                            if (!short.TryParse(readResponse.ResultCollection["SIMULATE_ALERT_CONDITION"].Value.ToString(), out simmulationLockValue))
                            {
                                return;
                            }
                            // Only exactly 0 leads to the note page. Every other parsed value,
                            // negatives included, leads to the disable flow.
                            if (simmulationLockValue == 0)
                            {
                                callback("AlertConditionSimulationNotePage");
                            }
                            else
                            {
                                callback("AlertConditionDisableFlowPage");
                            }
                        });
                    }
                }), new List<string> { "IsWriteLockEnabled", "IsPhysicalWriteLockEnabled"});
        }
    }
}
