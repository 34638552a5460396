using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// ResetTotalizers_GetGlow method page
    /// </summary>
    class ResetTotal_GetGlow : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public ResetTotal_GetGlow(Util.ILogger logger)
            : base(logger)
        {
        }


        /// <summary>
        /// Determine features enabled/disabled to decide flow
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            /// Reads for Writelock Capability   
            ReadFeatures rd = new ReadFeatures(Controller, _Log);
            // The same single-feature check as the inventory flow: a write lock sends the flow to
            // the lock page, and otherwise the reset proceeds.
            List<string> lstFeatures = new List<string>();
            lstFeatures.Add(FeaturesEnum.IsWriteLockEnabled.ToString());

            rd.VerifyFeatureRead((resultCallback) =>
            {
                if (resultCallback == true)
                {
                    /// Based on Feature do other processing

                    /// WriteLock
                    if (Controller == null || Controller.Device == null) { return; }
                    if (Controller.Device.IsFeatureEnabled(FeaturesEnum.IsWriteLockEnabled.ToString()))
                    {
                        callback(NavigationPage.ResetTotal_WriteLockFlowPage);
                    }
                    else
                    {
                        callback(NavigationPage.ResetTotal_EnableFlowPage);
                    }

                }
                else
                {
                    /// Features not enabled.
                    _Log.Error("ResetTotal_GetGlow:OnNext: Features not enabled.", Util.LogType.Application);
                    // A failed feature read leads to the feature status page, and no reset is
                    // written.
                    callback(NavigationPage.BadStatusFeaturePage);
                }
            }, lstFeatures);

        }
    }
}
