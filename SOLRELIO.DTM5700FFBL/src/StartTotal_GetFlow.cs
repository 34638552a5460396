/*
 * Chooses the entry page of the start-totalizer method after reading the IsWriteLockEnabled
 * feature. A locked device goes to StartTotal_WriteLockFlowPage, an unlocked one to
 * StartTotal_EnableFlowPage. If the feature read fails, BadStatusFeaturePage is used.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StartTotal_GetFlow : MethodPage
    {
        #region Constructor

        public StartTotal_GetFlow(ILogger logger)
            : base(logger)
        {
        }

        #endregion Constructor

        #region overrides

        /// <summary>
        /// Exactly one page name is passed to callback unless the read succeeds while Controller or
        /// Device is null. That path returns silently.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // To check feature supports of the device
            ReadFeatures readFeatureObj = new ReadFeatures(Controller, _Log);
            List<string> items = new List<string>();
            items.Add("IsWriteLockEnabled");
            // The boolean is the outcome of reading the listed features. Only write lock is
            // requested here.
            readFeatureObj.VerifyFeatureRead((resultCallback) =>
            {
                if (resultCallback)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }
                    // Write lock on means the totalizer write is skipped and the write-lock page
                    // is shown instead.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback(StartTotalizerPageName.StartTotal_WriteLockFlowPage.ToString());
                    }
                    else
                    {
                        callback(StartTotalizerPageName.StartTotal_EnableFlowPage.ToString());
                    }
                }
                else
                {
                    // The stop-totalizer flow routes the same failure to MethodCancelPage instead.
                    _Log.Error("StartTotal_GetFlow:OnNext: Features not enabled.");
                    callback(StartTotalizerPageName.BadStatusFeaturePage.ToString());
                    return;
                }
            }, items);
        }

        #endregion overrides
    }
}
