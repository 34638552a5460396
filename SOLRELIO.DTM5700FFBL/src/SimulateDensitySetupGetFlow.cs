using System;
using System.Collections.Generic;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.Delegates;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Fetch device feature bits
    /// </summary>
    /// <remarks>
    /// If Write Lock is enabled, go to the write lock page.
    /// Else go to the configuration page if simulation is enabled, otherwise to the simulation off page.
    /// </remarks>
    public class SimulateDensitySetupGetFlow : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// constructor 
        /// </summary>
        public SimulateDensitySetupGetFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Get Method Flow
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // The callback fires once both feature bits are read.
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            // list of feature names to read
            List<String> featureNames = new List<string>();
            // Write lock is checked first, so a locked device never reaches the simulation check.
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
                            _Log.Error("SimulateDensitySetupGetFlow:: GetFlow(): Controller or Device is Null", SOLRELIO.Util.LogType.FileOnly);
                            return;
                        }

                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("Simulate_WriteLockFlowPage");
                            return;
                        }

                        // With simulation disabled the flow goes to the off page shared with
                        // mass-flow simulation.
                        if (Controller.Device.IsFeatureEnabled("IsProcessVarsSimulateEnabled"))
                        {
                            callback("DensityConfigurationPage");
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
                        _Log.Error("SimulateDensitySetupGetFlow :: GetFlow : Features are not enabled.", SOLRELIO.Util.LogType.FileOnly);
                        callback("BadStatusAbortPage");
                    }
                }, featureNames);            
        }
    }
}
