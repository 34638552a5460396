/*
 * Chooses the first page of a flowing-density calibration from device features. GetFlow reads
 * three features through ReadFeatures, then passes one page name to callback. The checks run in a
 * fixed order, so the earliest matching condition wins. When the block is in Auto it also stores
 * blockmodeVal on the Controller, and the status page later uses it to return the block to Auto.
 */
using SOLRELIO.Controls;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    public class FlowingDensityCalibrationFlow : MethodPage
    {
        public FlowingDensityCalibrationFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        public override void GetFlow(UI.GenericCallback callback)
        {
            ReadFeatures readFeaturesObj = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            featureList.Add("IsMeasurementTBAUTO");
            featureList.Add("IsWriteLockEnabled");
            featureList.Add("IsSensorFailed");
            readFeaturesObj.VerifyFeatureRead(resultCallBack =>
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallBack)
                {
                    // Write lock is checked first: if both write lock and a failed sensor are
                    // reported, WriteLockEnabledFlowPage is chosen.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsSensorFailed"))
                    {
                        callback.Invoke("SensorErrorPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback.Invoke("EnableOOSPage");
                    }
                    else
                    {
                        // Block not in Auto: no OOS step is needed and blockmodeVal is not set
                        // here, so the status page leaves the mode alone.
                        callback.Invoke("VerifyFlowZeroPage");
                    }
                }
                else
                {
                    // If the feature read fails, the method ends on CancelPage.
                    _Log.Error("FlowingDensityCalibrationFlow :: GetFlow : Features are not enabled.");
                    callback.Invoke("CancelPage");
                }
            },featureList);
        }
    }
}
