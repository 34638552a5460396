/*
 * Chooses the first page of the temperature simulation method from device features. It asks
 * ReadFeatures to read two features, IsWriteLockEnabled and IsProcessVarsSimulateEnabled. It then
 * hands one page name to the callback: the write-lock page if locked, SimulationMode_OffPage if
 * simulation is not enabled, otherwise the temperature configuration page. If the feature read
 * fails, it hands over the bad-status abort page.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class SimulateTemperatureSetupGetFlow : MethodPage
    {
        public SimulateTemperatureSetupGetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Exactly one page name reaches callback on each path except when the feature read
        /// succeeds but Controller or Device is null. That path logs and returns without a page.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);
            List<string> items = new List<string>();
            items.Add("IsWriteLockEnabled");
            items.Add("IsProcessVarsSimulateEnabled");
            // The lambda argument is true when the feature read succeeded. The item list is passed
            // after the lambda.
            readFeatures.VerifyFeatureRead((resultCallBack) =>
            {
                if (resultCallBack)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("SimulateTemperatureSetupGetFlow :: GetFlow(): Controller or Device is Null");
                        return;
                    }
                    //Feature Support
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        // Write lock is checked first and wins even when simulation is also
                        // enabled.
                        callback("Simulate_WriteLockFlowPage");
                        return;
                    }
                    if (!Controller.Device.IsFeatureEnabled("IsProcessVarsSimulateEnabled"))
                    {
                        callback("SimulationMode_OffPage");
                    }
                    else
                    {
                        // Reached only when write lock is off and IsProcessVarsSimulateEnabled is
                        // on. The name comes from the enum member's ToString().
                        callback(TemperatureConfigGetPageName.TemperatureConfigurationPage.ToString());
                    }
                }
                else
                {
                    // A failed feature read routes to the abort page without looking at either
                    // feature.
                    _Log.Error("SimulateTemperatureSetupGetFlow :: GetFlow : Features are not enabled.");
                    callback(TemperatureConfigGetPageName.BadStatusAbortPage.ToString());
                    return;
                }
            }, items);
        }
    }
}
