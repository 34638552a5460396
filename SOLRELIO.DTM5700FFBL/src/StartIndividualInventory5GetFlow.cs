/*
 * Chooses the page that follows this step and passes its name to callback. ReadFeatures verifies a
 * read of IsWriteLockEnabled first, and the branch is taken only inside its callback. Failure
 * yields BadStatusFeaturePage. Success yields WriteLockEnabledFlowPage when the device reports the
 * lock as enabled, and StartInventory_5_FlowPage otherwise.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Device;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StartIndividualInventory5GetFlow : MethodPage
    {
        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public StartIndividualInventory5GetFlow(ILogger logger) : base(logger) { }
        #endregion
        #region Overrides

        /// <summary>
        /// Build Get flow.
        /// </summary>
        /// <param name="callback">GenericCallback</param>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures realFeatures = new ReadFeatures(Controller, _Log);
            // The one feature requested here is the one tested by IsFeatureEnabled below, so the
            // names must match.
            List<string> _featureList = new List<string>();
            _featureList.Add("IsWriteLockEnabled");
            realFeatures.VerifyFeatureRead(delegate (bool resultCallback)
            {
                if (resultCallback)
                {
                    // Controller and Device are checked inside the callback; if either is null, no
                    // page name reaches callback.
                    if (Controller == null || Controller.Device == null)
                    {
                        // do nothing
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        // An enabled write lock routes to WriteLockEnabledFlowPage instead of the
                        // start page.
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        callback("StartInventory_5_FlowPage");
                    }
                }
                else
                {
                    // A failed verification is logged to file only and routes to
                    // BadStatusFeaturePage.
                    _Log.Error("StartIndividualInventory5GetFlow:OnNext: Features not enabled.", LogType.FileOnly);
                    callback("BadStatusFeaturePage");
                }
            }, _featureList);
        }
        #endregion
    }
}
