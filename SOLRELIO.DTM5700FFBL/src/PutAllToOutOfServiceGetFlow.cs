/*
 * Routes to the first page of this method using one device feature. After the write lock flag is
 * read asynchronously, the callback receives WriteLockFlowPage when the flag is set, WarningPage
 * when it is not, and MethodCancelledPage when the read does not succeed.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    class PutAllToOutOfServiceGetFlow : MethodPage
    {
        // Creating Constructor to call the base MethodPage(logger)
        public PutAllToOutOfServiceGetFlow(ILogger logger) : base(logger)
        {

        }

        public override void GetFlow(GenericCallback callback)
        {
            // Without a controller there is nothing to read, so the method returns without calling
            // callback and no next page is chosen.
            if (Controller == null)
                return;

            ReadFeatures readFeature = new ReadFeatures(Controller, _Log);
            List<string> featureNames = new List<string>();
            featureNames.Add("IsWriteLockEnabled");

            readFeature.VerifyFeatureRead(
                new ResultCallback((resultCallback) =>
                {
                    // Checked again inside the lambda because the controller may be released while
                    // the read is pending; in that case only an error is logged and callback is
                    // not called.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("ReturnAllToServiceMode:OnEnter(): Controller Not Found, Controller is null", new LogType());
                        return;
                    }

                    if (resultCallback)
                    {
                        //Determine if Write lock is enabled
                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("WriteLockFlowPage");
                            return;
                        }
                        else
                        {
                            callback("WarningPage");
                        }
                    }
                    else
                    {
                        _Log.Error("ReturnAllToServiceMode::GetFLow(): Features not read.", new LogType());
                        callback("MethodCancelledPage");
                        return;
                    }                        
                }), featureNames);
        }
    }
}
