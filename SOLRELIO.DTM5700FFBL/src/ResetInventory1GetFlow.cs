/*
 * This chooses the first page of the reset flow by having ReadFeatures read the IsWriteLockEnabled
 * feature, then passing a page name to the callback. A successful read leads to
 * WriteLockEnabledFlowPage when write lock is on and ResetInventory_1_FlowPage when it is off. A
 * failed read leads to BadStatusFeaturePage.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700FFBL
{
    internal class ResetInventory1GetFlow : MethodPage
    {
        public ResetInventory1GetFlow(ILogger logger)
            : base(logger)
        {
           
        }
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures featureValue = new ReadFeatures(Controller, this._Log);
            List<string> featurenames = new List<string>();
            featurenames.Add("IsWriteLockEnabled");
            featureValue.VerifyFeatureRead(delegate(bool resultCallback)
            {
                if (resultCallback == true)
                {
                    // If the controller or device is gone when the read completes, the callback is
                    // never invoked.
                    if(Controller == null || Controller.Device == null)
                        return;
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        callback.Invoke("ResetInventory_1_FlowPage");
                    }
                }
                else
                {
                    // A failed read is logged, and the error page is returned instead of a flow
                    // page.
                    this._Log.Error("ResetInventory1GetFlow:OnNext: Features not enabled.", LogType.Application);
                    callback.Invoke("BadStatusFeaturePage");
                }
            }, featurenames);
        }

    }
}
