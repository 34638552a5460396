/*
 * Chooses the following wizard page by reading the IsWriteLockEnabled feature and checking the
 * device's state for it. The completion handler passes WriteLockEnabledFlowPage,
 * StopInventory_6_FlowPage or BadStatusFeaturePage to the callback.
 */
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    internal class StopIndividualInventory6GetFlow : MethodPage
    {
        public StopIndividualInventory6GetFlow(ILogger logger) : base(logger) { }

        public override void GetFlow(GenericCallback callback)
        {
            // The single feature listed is the one IsFeatureEnabled checks below.
            List<string> featureList = new List<string>();
            featureList.Add("IsWriteLockEnabled");
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);
            readFeatures.VerifyFeatureRead(resultCallback =>
            {
                if (resultCallback)
                {
                    if (Controller == null || Controller.Device == null)
                        return;

                    // Write lock comes first. When enabled, the write-lock page is returned
                    // instead of StopInventory_6_FlowPage.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                        return;
                    }

                    callback.Invoke("StopInventory_6_FlowPage");
                }
                else
                {
                    // If the read result is false, the handler logs and returns
                    // BadStatusFeaturePage, leaving the device unqueried.
                    _Log.Error("StopIndividualInventory6GetFlow:OnNext: Features not enabled.");
                    callback.Invoke("BadStatusFeaturePage");
                    return;
                }
            }, featureList);
        }
    }
}
