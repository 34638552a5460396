namespace SOLRELIO.DTM5700FFBL
{
    using System.Collections.Generic;

    using SOLRELIO.Controls;
    using SOLRELIO.Device;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APMSetupGetFlow
    /// </summary>
    public class APMSetupGetFlow : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="APMSetupGetFlow"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APMSetupGetFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        ///  Function GetFlow
        ///  To get the page flows
        /// </summary>
        /// <param name="callback">The Callback</param>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures getFlow = new ReadFeatures(this.Controller, this._Log);
            List<string> features = new List<string>();
            // All four features are read in one request before any of them is tested below.
            features.Add("IsAPMTBAUTO");
            features.Add("IsWriteLockEnabled");
            features.Add("IsAPMEnabled");
            // IsAPMEnabled asks the licence feature too, which answers all three APM licence names.
            features.Add("IsAPMSingleLiquidLicensed");
            getFlow.VerifyFeatureRead(resultCallBack =>
            {
                if (resultCallBack)
                {
                    if ((this.Controller == null) || (this.Controller.Device == null))
                    {
                        return;
                    }

                    // A write lock, whether the software or the physical one, takes priority over
                    // every other branch, since no value could be written.
                    if (this.Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") ||
                        this.Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                        return;
                    }
                    else if (this.Controller.Device.IsFeatureEnabled("IsAPMTBAUTO"))
                    {
                        // The value itself is never read back in the shown code; later pages test
                        // only whether it is null.
                        this.Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback.Invoke("APMAppSetupEnableOOSPage");
                        return;
                    }
                    else if (!this.Controller.Device.IsFeatureEnabled("IsAPMEnabled"))
                    {
                        callback.Invoke("APMAppNotEnablePage");
                        return;
                    }

                    // When the block is already out of service, no mode change is made and
                    // blockmodeVal stays unset.
                    callback.Invoke("SelectFluidTypePage");
                    return;
                }
                else
                {
                    this._Log.Error("APMSetupGetFlow :: GetFlow : Features is not enabled.");
                    // A failed feature read cancels the whole method rather than guessing a flow.
                    callback.Invoke("MethodCancelPage");
                    return;
                }
            }, features);
        }
    }
}
