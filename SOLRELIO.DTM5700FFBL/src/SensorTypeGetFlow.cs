using System;
using System.Collections.Generic;

using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Fetch device feature bits and decide the sensor type flow
    /// </summary>
    /// <remarks>
    /// If Write Lock is enabled, go to the write lock page.
    /// If the measurement block is in AUTO mode, put the device out of service first.
    /// Else go to the sensor type selection page.
    /// </remarks>
    public class SensorTypeGetFlow : SOLRELIO.Controls.MethodPage
    {
        /// <summary>
        /// constructor 
        /// </summary>
        public SensorTypeGetFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Get Method Flow
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // The callback fires once all listed features are read; each branch below hands
            // exactly one page name to callback, except the null-controller branch, which hands
            // none.
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            // list of feature names to read
            List<String> featureNames = new List<string>();
            // Write lock is checked first, so a locked device never reaches the mode check.
            featureNames.Add("IsWriteLockEnabled");
            featureNames.Add("IsMeasurementTBAUTO");
            featureNames.Add("IsStraightTubeSensor");

            // call read feature and check for each enable bits, 
            readFeatures.VerifyFeatureRead(
                delegate(Boolean resultCallback)
                {
                    if (resultCallback)
                    {
                        // Only this branch passes no page to callback.
                        if ((Controller == null) || (Controller.Device == null))
                        {
                            _Log.Error("SensorTypeGetFlow:OnNext: Controller is Null", SOLRELIO.Util.LogType.FileOnly);
                            return;
                        }

                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("WriteLockEnabledFlowPage");
                            return;
                        }

                        // remember the device mode so the exit pages know whether to return to auto
                        if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                        {
                            // 8 is stored as the mode that the exit pages compare against; any
                            // other stored value makes them skip the return to auto.
                            Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                            callback("SensorTypePageOutOfService");
                            return;
                        }

                        // Any value other than 8 means the exit pages finish without writing the
                        // block back to auto.
                        Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                        callback("SensorTypeSelectionFlowPage");
                    }
                    else
                    {
                        // A failed feature read ends at the bad status page without setting
                        // DeviceMode.
                        _Log.Error("SensorTypeGetFlow:OnNext: Features not enabled.", SOLRELIO.Util.LogType.FileOnly);
                        callback("BadStatusFeaturePage");
                    }
                }, featureNames);
        }
    }
}
