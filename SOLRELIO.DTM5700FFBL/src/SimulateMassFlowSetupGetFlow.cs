using System;
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Fetch device feature bits
    /// </summary>
    /// <remarks>
    /// If Write Lock is enabled, go to the write lock page.
    /// Else go to the configuration page if simulation is enabled, otherwise to the simulation off page.
    /// </remarks>
    public class SimulateMassFlowSetupGetFlow: SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// constructor 
        /// </summary>
        public SimulateMassFlowSetupGetFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Get Method Information 
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // The callback fires once both feature bits are read.
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            // list of feature names to read
            List<String> featureNames = new List<string>();
            // Write lock is checked before the simulation bit, so a locked device always goes to
            // the write lock page.
            featureNames.Add("IsWriteLockEnabled");
            featureNames.Add("IsProcessVarsSimulateEnabled");
                                    
            // call read feature and check for each enable bits, 
            readFeatures.VerifyFeatureRead(
                delegate(Boolean resultCallBack) 
                { 
                    if (resultCallBack)
                    {
                        // Only this branch passes no page to callback.
                        if ((Controller == null) || (Controller.Device == null))
                        {
                            _Log.Error("SimulateMassFlowSetupGetFlow:: GetFlow:Controller or Device is Null", SOLRELIO.Util.LogType.FileOnly);
                            return;
                        }

                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("Simulate_WriteLockFlowPage");
                            return;
                        }

                        // With simulation disabled the flow goes to the off page instead of
                        // configuration.
                        if (Controller.Device.IsFeatureEnabled("IsProcessVarsSimulateEnabled"))
                        {
                            callback("MassFlowRateConfigurationPage");
                        }
                        else
                        {
                            // if simuilation is not enabled goto simulation off page.
                            callback("SimulationMode_OffPage");
                        }
                    }
                    else
                    {
                        // A failed feature read goes to the generic bad status abort page.
                        _Log.Error("SimulateMassFlowSetupGetFlow :: GetFlow : Features are not enabled.", SOLRELIO.Util.LogType.FileOnly);
                        callback("BadStatusAbortPage");
                    }
                }, featureNames);
            
        }
    }
}
