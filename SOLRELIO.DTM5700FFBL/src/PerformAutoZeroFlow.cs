/*
 * Chooses the first page of the auto zero method from three device features. GetFlow asks
 * ReadFeatures to read them, then checks the results in a fixed order: write lock, sensor failure,
 * Measurement block in Auto, and otherwise straight to zero time entry. The chosen page name is
 * returned through the callback.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.UI;


namespace SOLRELIO.DTM5700FFBL
{
    public class PerformAutoZeroFlow : MethodPage
    {
        #region "constructor"

        public PerformAutoZeroFlow(ILogger logger)
            : base(logger)
        #endregion
        {
        }

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readFeaturesObject = new ReadFeatures(Controller, _Log);
            List<string> featureNameList = new List<string>();
            featureNameList.Add("IsMeasurementTBAUTO");
            featureNameList.Add("IsWriteLockEnabled");
            featureNameList.Add("IsSensorFailed");
            // The order of checks sets the priority. A write-locked device goes to the write lock
            // page even if its sensor has also failed.
            readFeaturesObject.VerifyFeatureRead(new ResultCallback(delegate(bool resultCallBack)
            {
                if (Controller == null || Controller.Device == null)
                    return;

                if (resultCallBack)
                {
                    IDeviceBase device = Controller.Device;
                    if (device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                        return;
                    }
                    else if (device.IsFeatureEnabled("IsSensorFailed"))
                    {
                        callback.Invoke("SensorErrorPage");
                        return;
                    }
                    else if (device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        // Records that the block started in Auto. StartZeroCalibration later tests
                        // this key to choose the abort method that restores Auto mode.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback.Invoke("EnableOOSPage");
                        return;
                    }
                    else
                    {
                        // The block is not in Auto, so no mode change page is needed and
                        // blockmodeVal is not set here.
                        callback.Invoke("EnterZeroTimePage");
                        return;
                    }
                }
                else
                {
                    // A failed feature read cancels the method.
                    _Log.Error("PerformAutoZeroFlow :: GetFlow : Features are not enabled.", LogType.Application);
                    callback.Invoke("CancelPage");
                    return;
                }
            }), featureNameList);
        }
    }
}
