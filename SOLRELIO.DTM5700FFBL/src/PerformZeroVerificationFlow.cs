/*
 * Picks the page that the zero verification method opens with, based on two device features, and
 * passes that page name to the callback. The features are read asynchronously, so the choice is
 * made inside the ResultCallback. A failed read leads to the abort page. When both flags are set,
 * write lock takes precedence over the sensor failure. Only a device with neither flag set reaches
 * the start page.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;
using System.Windows;

namespace SOLRELIO.DTM5700FFBL
{
    public class PerformZeroVerificationFlow : MethodPage
    {
        public PerformZeroVerificationFlow(ILogger logger) : base(logger)
        {
        }

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readFeature = new ReadFeatures(Controller, _Log);
            List<string> featureNames = new List<string>();
            featureNames.Add("IsWriteLockEnabled");
            featureNames.Add("IsSensorFailed");

            // Both names in featureNames are passed to the read so that the IsFeatureEnabled
            // checks inside the lambda ask about features that have just been read.
            readFeature.VerifyFeatureRead(
                new ResultCallback((resultCallBack) =>
                {
                    // If the controller or its device is gone by the time the read returns,
                    // callback is never called and no page is chosen.
                    if (Controller == null || Controller.Device == null)
                        { return; }
                    
                    if (resultCallBack)
                    {
                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("WriteLockEnabledFlowPage");
                            return;
                        }
                        else if (Controller.Device.IsFeatureEnabled("IsSensorFailed"))
                        {
                            callback("SensorErrorPage");
                            return;
                        }
                        else
                        {
                            callback("StartVerificationPage"); // If there is no issue with the device, the user can continue to perform zero verification.
                        }
                    }
                    else
                    {
                        _Log.Error("PerformZeroVerificationFlow :: GetFlow : Features are not enabled.", new LogType());
                        callback("BadStatusAbortPage");
                        return;
                    }
                }), featureNames);      
        }
    }
}
