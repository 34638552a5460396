/*
 * This picks the first page of the start flow from the IsWriteLockEnabled feature. ReadFeatures
 * reads it, then WriteLockEnabledFlowPage or StartInventory_1_FlowPage goes to the callback
 * depending on the device flag. BadStatusFeaturePage is returned when the read fails.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StartIndividualInventory1GetFlow : MethodPage
    {
        public StartIndividualInventory1GetFlow(ILogger logger)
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
                    // A controller or device lost during the read leaves the callback uninvoked.
                    if(Controller == null || Controller.Device == null)
                        return;
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        callback.Invoke("StartInventory_1_FlowPage");
                    }
                }
                else
                {
                    // The read result was false, so no feature flag is consulted and the error
                    // page is chosen.
                    this._Log.Error("StartIndividualInventory1GetFlow:OnNext: Features not enabled.", LogType.Application);
                    callback.Invoke("BadStatusFeaturePage");
                }
            }, featurenames);
        }

    }
}
