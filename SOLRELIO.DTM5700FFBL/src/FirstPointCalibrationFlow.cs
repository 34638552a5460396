/*
 * Chooses the first page of the first-point calibration from three device features read through
 * ReadFeatures. Write lock wins, then a failed sensor. Next comes a measurement block in AUTO,
 * which also records ModeAuto under "blockmodeVal" and leads to the out-of-service page. Otherwise
 * calibration starts at the set-flow-zero page, and a failed feature read goes to the abort page.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Device;
namespace SOLRELIO.DTM5700FFBL
{
    public class FirstPointCalibrationFlow : MethodPage
    {
        public FirstPointCalibrationFlow(ILogger logger)
            : base(logger)
        {
        }

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            List<string> propertyNameList = new List<string>();
            propertyNameList.Add("IsMeasurementTBAUTO");
            propertyNameList.Add("IsWriteLockEnabled");
            propertyNameList.Add("IsSensorFailed");

            readFeatures.VerifyFeatureRead((resultCallBack) =>
            {
                // With no controller or device the wizard callback is never called, so no page is
                // chosen.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }
                else if (resultCallBack)
                {
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsSensorFailed"))
                    {
                        callback("SensorErrorPage");
                    }

                    else if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback("EnableOOSPage");
                    }

                    else
                    {
                        // The block is not in AUTO here, so no mode change is attempted and
                        // nothing is recorded for a later restore.
                        callback("SetFlowZeroPage");
                    }
                }
                
                else
                {
                    _Log.Error("FirstPointCalibrationFlow :: GetFlow : Features are not enabled.", LogType.Application);
                    callback("BadStatusAbortPage");
                }
            }, propertyNameList);
        }
    }
}
