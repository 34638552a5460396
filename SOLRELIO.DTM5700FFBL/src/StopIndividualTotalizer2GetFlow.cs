/*
 * Decides the flow's first page from the device's write-lock feature, which is read through
 * ReadFeatures, and passes the name to callback. The name is WriteLockEnabledFlowPage when the
 * lock is set, StopTotalizer_2_FlowPage when it is clear, or BadStatusFeaturePage on a failed
 * read.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Implements StopIndividualTotalizer2GetFlow method usecase.
    /// </summary>
    internal class StopIndividualTotalizer2GetFlow : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"> Reference to logger </param>
        public StopIndividualTotalizer2GetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Retrieves Flow information
        /// </summary>
        /// <param name="callback"> Callback function </param>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures getFeatures = new ReadFeatures(Controller, _Log);
            List<string> features = new List<string>();
            // Only IsWriteLockEnabled is requested, which is the feature the lambda checks
            // afterwards.
            features.Add("IsWriteLockEnabled");

            // The lambda receives a flag from VerifyFeatureRead saying whether the read succeeded,
            // and all page choice happens inside it.
            getFeatures.VerifyFeatureRead(
                (resultCallback) =>
                {
                    if (resultCallback)
                    {
                        // If Controller or Device is null after a successful read, the lambda
                        // exits without calling callback, and no page is chosen.
                        if (Controller == null || Controller.Device == null)
                        {
                            return;
                        }

                        // When the write lock is enabled, StopTotalizer_2_FlowPage is skipped.
                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback("WriteLockEnabledFlowPage");
                        }
                        else
                        {
                            callback("StopTotalizer_2_FlowPage");
                        }
                    }
                    else
                    {
                        // A failed read is logged to file only and routed to BadStatusFeaturePage.
                        _Log.Error("StopIndividualTotalizer2GetFlow:OnNext: Features not enabled.", LogType.FileOnly);
                        callback("BadStatusFeaturePage");
                    }
                },
                features);
        }
    }
}
