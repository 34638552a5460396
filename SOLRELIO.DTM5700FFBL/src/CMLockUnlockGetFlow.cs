using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// This class performs the get flow operation associated with the lock/unlock method.
    /// </summary>
    public class CMLockUnlockGetFlow : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <b>CMLockUnlockGetFlow</b> class.
        /// </summary>
        /// <param name="logger">Logger instance used to provide log entries for this method.</param>
        public CMLockUnlockGetFlow(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Gets the next method page to navigate to, then calls back.
        /// </summary>
        /// <param name="callback">A <see cref="SOLRELIO.UI.GenericCallback"/> to call when GetFlow is complete.</param>
        public override void GetFlow(GenericCallback callback)
        {
            if (Controller == null)
                return;
            var readFeatures = new ReadFeatures(Controller, _Log);
            // Both features are read together; write lock takes priority over the auto-mode check.
            var listOfFeatures = new List<string> { "IsWriteLockEnabled", "IsCMTBAUTO" };
            
            if (readFeatures == null)
                return;
            readFeatures.VerifyFeatureRead(resultCallback =>
                {
                    if (Controller == null || Controller.Device == null)
                        return;
                    if (resultCallback)
                    {
                        if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                        {
                            callback.Invoke("CMWriteLockFlowPage");
                            return;
                        }
                        if (Controller.Device.IsFeatureEnabled("IsCMTBAUTO"))
                        {
                            // Stores 8 under "blockmodeVal" for later pages before routing to the
                            // out-of-service step, only when IsCMTBAUTO is set.
                            Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                            callback.Invoke("CMEnableDeviceOutOfServicePage");
                            return;
                        }
                         callback.Invoke("CMOptionPage");
                        
                        
                    }
                    else
                    {
                        _Log.Error("CMLockUnlockGetFlow:OnNext: Features not enabled.");
                        // Unlike the other flows, a failed feature read goes to CancelPage.
                        callback.Invoke("CancelPage");
                    }
                }, listOfFeatures);
        }
    }
}
