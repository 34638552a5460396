using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class ChannelCFlow.
    /// This class is implemented to get the flow for Channel C Settings.
    /// </summary> 
    public class ChannelCFlow : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the ChannelCFlow class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>       
        public ChannelCFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// This method is overridded method of method page and it is called when user started the method.
        /// </summary>
        /// <param name="callback">Callback based on the available feature.</param>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readfeatures = new ReadFeatures(Controller, _Log);
            List<string> features = new List<string>();
            features.Add("IsDeviceTBAUTO");
            features.Add("IsWriteLockEnabled");
            features.Add("IsAPIEnabled");
            features.Add("IsCMEnabled");
            features.Add("IsGSVCoilEnabled");
            features.Add("IsAPMContVarNetOilEnabled");
            features.Add("IsMeterVerificationFeatureLicensed");
            features.Add("IsEnhancedCoreProcessorConnected");
            features.Add("IsPhysicalWriteLockEnabled");
            readfeatures.VerifyFeatureRead(delegate(bool resultCallBack)
            {
                if (resultCallBack == true)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }
                    // Either write lock sends the flow to the write-lock page before any mode
                    // check, because nothing can be written.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                        {
                            // Records that the block was in automatic, so later pages know to
                            // return it to automatic after the change.
                            Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                            callback("EnableOOSPage");
                        }
                        else
                        {
                            callback("ChannelCOptionsPage");
                        }
                    }
                }
                else
                {
                    // If the feature read fails, the method ends on CancelPage.
                    _Log.Error("ChannelCFlow :: GetFlow : Features are not enabled.");
                    callback("CancelPage");
                }
            }, features);


        }
    }
}
