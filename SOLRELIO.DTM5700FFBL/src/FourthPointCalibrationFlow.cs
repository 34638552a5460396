/*
 * Chooses the first page of a fourth-point calibration from device features. GetFlow reads four
 * features through ReadFeatures, then passes one page name to callback. The checks run in a fixed
 * order, so the earliest matching condition wins. When the block is in Auto it also stores
 * blockmodeVal on the Controller for the later return to Auto.
 */
using SOLRELIO.Controls;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    public class FourthPointCalibrationFlow : MethodPage
    {
        public FourthPointCalibrationFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            ReadFeatures readFeaturesObj = new ReadFeatures(Controller, _Log);
            List<string> featureList = new List<string>();
            featureList.Add("IsMeasurementTBAUTO");
            featureList.Add("IsWriteLockEnabled");
            featureList.Add("IsSensorFailed");
            featureList.Add("IsStraightTubeSensor");
            readFeaturesObj.VerifyFeatureRead(resultCallBack =>
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallBack)
                {
                    // Write lock wins over every other condition.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else if (!Controller.Device.IsFeatureEnabled("IsStraightTubeSensor"))
                    {
                        callback.Invoke("CurvedSensorErrorPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsSensorFailed"))
                    {
                        callback.Invoke("SensorErrorPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        // Stored only on the Auto path; the calibration then passes through
                        // EnableOOSPage first.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback.Invoke("EnableOOSPage");
                    }
                    else
                    {
                        // Block not in Auto: the OOS step is skipped and blockmodeVal is not set
                        // here.
                        callback.Invoke("SetFlowZeroPage");
                    }
                }
                else
                {
                    // If the feature read fails, the method ends on CancelPage.
                    _Log.Error("FourthPointCalibrationFlow :: GetFlow : Features are not enabled.");
                    callback.Invoke("CancelPage");
                }
            },featureList);
        }
    }
}
