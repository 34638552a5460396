/*
 * Chooses the first page of the third-point calibration. It reads four device features, then
 * checks them in a fixed order where the first match wins: write lock, curved (non-straight-tube)
 * sensor, failed sensor, then measurement block in AUTO. A block in AUTO also stores
 * "blockmodeVal" so later pages know to restore auto mode. With none of these, the flow goes
 * straight to SetFlowZeroPage. If the feature read fails, it goes to CancelPage.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using System.Collections.Generic;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for ThirdPointCalibrationFlow.xaml
    /// </summary>
    /// 
    public class ThirdPointCalibrationFlow : MethodPage
    {
        public ThirdPointCalibrationFlow(ILogger logger)
            : base(logger)
        {

        }

        public override void GetFlow(GenericCallback callback)
        {

            // ReadFeatures gets the controller and logger; the features to refresh are passed with
            // the call below.
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            List<string> features = new System.Collections.Generic.List<string>();
            features.Add("IsMeasurementTBAUTO");
            features.Add("IsWriteLockEnabled");
            features.Add("IsSensorFailed");
            features.Add("IsStraightTubeSensor");

            // The delegate runs after the read. A false result means the features could not be
            // verified.
            readFeatures.VerifyFeatureRead(delegate(bool resultCallBack)
            {

                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallBack)
                {
                    // Order matters. For example, a device with write lock enabled and a failed
                    // sensor goes to WriteLockEnabledFlowPage, not SensorErrorPage.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") == true)
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }

                    else if (Controller.Device.IsFeatureEnabled("IsStraightTubeSensor") == false)
                    {
                        callback.Invoke("CurvedSensorErrorPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsSensorFailed") == true)
                    {
                        callback.Invoke("SensorErrorPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO") == true)
                    {
                        // ThirdPointCalibrationStatus and TemperatureCalibrationSlope test this
                        // key for presence to decide whether to return the block to auto.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback.Invoke("EnableOOSPage");
                    }
                    else
                    {
                        // The block is not in AUTO, so no mode change is needed before zeroing
                        // flow.
                        callback.Invoke("SetFlowZeroPage");
                    }
                }
                else
                {
                    _Log.Error("ThirdPointCalibrationFlow :: GetFlow : Features are not enabled.", LogType.FileOnly);
                    callback.Invoke("CancelPage");
                }
            }, features);
        }
    }
}
