/*
 * This page routes the start flow for the second inventory by reading IsWriteLockEnabled through
 * ReadFeatures. If the read succeeds, WriteLockEnabledFlowPage is chosen when the flag is set and
 * StartInventory_2_FlowPage when it is not. If the read fails, BadStatusFeaturePage is chosen.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StartIndividualInventory2GetFlow : MethodPage
    {
        public StartIndividualInventory2GetFlow(ILogger logger)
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
                    // If the controller or device has gone when the read returns, no page name is
                    // produced.
                    if(Controller == null || Controller.Device == null)
                        return;
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        callback.Invoke("StartInventory_2_FlowPage");
                    }
                }
                else
                {
                    // The error is logged before the error page is handed back.
                    this._Log.Error("StartIndividualInventory2GetFlow:OnNext: Features not enabled.", LogType.Application);
                    callback.Invoke("BadStatusFeaturePage");
                }
            }, featurenames);
        }

    }
}
