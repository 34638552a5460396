/*
 * This routes the stop flow by having ReadFeatures read IsWriteLockEnabled. A successful read
 * yields WriteLockEnabledFlowPage when the device flag is on and StopInventory_1_FlowPage when it
 * is off. A failed read yields BadStatusFeaturePage. The chosen name is passed to the callback.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StopIndividualInventory1GetFlow : MethodPage
    {
        public StopIndividualInventory1GetFlow(ILogger logger)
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
                    // If the controller or device has been cleared before the read finishes, no
                    // page is returned.
                    if(Controller == null || Controller.Device == null)
                        return;
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        callback.Invoke("StopInventory_1_FlowPage");
                    }
                }
                else
                {
                    // A read failure is logged, then the error page is returned.
                    this._Log.Error("StopIndividualInventory1GetFlow:OnNext: Features not enabled.", LogType.Application);
                    callback.Invoke("BadStatusFeaturePage");
                }
            }, featurenames);
        }

    }
}
