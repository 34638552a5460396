/*
 * Chooses the first page of the LD method from the "IsWriteLockEnabled" feature. Write-locked
 * devices go to "LD_WriteLockFlowPage" and all others go to "LD_InitialDescriptionPage". A failed
 * feature read goes to "BadStatusFeaturePage". When Controller or its Device is null, callback is
 * never invoked.
 */
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    class LD_GetFlow : MethodPage
    {
        #region public methods

       
        public LD_GetFlow(ILogger logger)
            : base(logger)
        {

        }
        public override void GetFlow(GenericCallback callback)
        {
            var readFeatures = new ReadFeatures(Controller, _Log);
            var listOfFeatures = new List<string> { "IsWriteLockEnabled" };
            if (Controller == null || Controller.Device == null)
                return;

            // The features are read first so that IsFeatureEnabled reflects the device; the bool
            // passed back tells whether that read succeeded.
            readFeatures.VerifyFeatureRead(resultCallback =>
            {
                if (resultCallback)
                {
                    // Checked again because the read is asynchronous; returning here leaves the
                    // wizard without a next page.
                    if (Controller == null || Controller.Device == null)
                        return;
                    
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback.Invoke("LD_WriteLockFlowPage");
                    }
                    else
                    {
                        callback.Invoke("LD_InitialDescriptionPage");
                    }
                }
                else
                {
                    _Log.Error("LD_GetFlow:OnNext: Features not enabled.");
                    callback.Invoke("BadStatusFeaturePage");
                }
            }, listOfFeatures);
        }

        #endregion
    }
}
