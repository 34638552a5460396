/*
 * Chooses the entry page of the stop-totalizer method after reading the IsWriteLockEnabled
 * feature. It routes to StopTotal_WriteLockFlowPage or StopTotal_EnableFlowPage. If the read
 * fails, it routes to MethodCancelPage.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    internal class StopTotal_GetFlow : MethodPage
    {
        #region Constructor

        public StopTotal_GetFlow(ILogger logger)
            : base(logger)
        {
        }

        #endregion Constructor

        #region overrides

        /// <summary>
        /// Each outcome passes one page name to callback, except a successful read with a null
        /// Controller or Device, which returns without one.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // To check feature supports of the device
            ReadFeatures readFeatureObj = new ReadFeatures(Controller, _Log);
            List<string> items = new List<string>();
            items.Add("IsWriteLockEnabled");
            readFeatureObj.VerifyFeatureRead((resultCallback) =>
            {
                if (resultCallback)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }
                    // Write lock on means the stop write is skipped and the lock page is shown.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback(StopTotalizerPageName.StopTotal_WriteLockFlowPage.ToString());
                    }
                    else
                    {
                        callback(StopTotalizerPageName.StopTotal_EnableFlowPage.ToString());
                    }
                }
                else
                {
                    // A failed feature read cancels the method here. The start flow uses
                    // BadStatusFeaturePage for the same case.
                    _Log.Error("StopTotal_GetFlow:OnNext: Features not enabled.");
                    callback(StopTotalizerPageName.MethodCancelPage.ToString());
                    return;
                }
            }, items);
        }

        #endregion overrides
    }
}
