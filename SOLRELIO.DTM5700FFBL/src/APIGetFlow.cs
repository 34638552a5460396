/*
 * Picks the next flow pages from device features. GetFlow asks ReadFeatures to read the listed
 * feature names, then tests each one on Controller.Device. For every match it passes a page name
 * to callback, in the order written. A failed read passes BadStatusFeaturePage instead. After a
 * successful read one of API_DiableOptionFlowPage and API_EnableOptionFlowPage is passed, because
 * IsAPIEnabled is tested both ways.
 */
using System.Collections.Generic;
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// This Class is responsible for getting the flow to be selected based on the enabled device features
    /// </summary>
    class APIGetFlow : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">ILogger</param>
        public APIGetFlow(ILogger logger)
            : base(logger)
        { }
        #endregion

        public override void GetFlow(GenericCallback callback)
        {
            // ReadFeatures gets the controller and the base logger; the list built below names
            // every feature it must read.
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            List<string> deviceFeatures = new List<string>();
            deviceFeatures.Add("IsWriteLockEnabled");
            deviceFeatures.Add("IsCMEnabled");
            deviceFeatures.Add("IsGSVCoilEnabled");
            deviceFeatures.Add("IsAPIEnabled");
            deviceFeatures.Add("IsAPIFeatureLicensed");
            deviceFeatures.Add("IsDeviceTBAUTO");
            deviceFeatures.Add("IsPhysicalWriteLockEnabled");
            deviceFeatures.Add("IsAPMEnabled");
            // The feature list is the second argument; the delegate runs once the read completes
            // and receives whether it succeeded.
            readFeatures.VerifyFeatureRead((resultCallback) =>
            {
                if (resultCallback) //Reads all features sucessfully
                {
                    // Controller and Device are checked inside the delegate because the feature
                    // tests below run only after the read finishes.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("APIGetFlow:OnNext: Controller Not Found, Controller is null", LogType.FileOnly);
                        return;
                    }

                    // The tests are independent ifs, not else-ifs, so a device with both write
                    // lock and CM enabled passes WriteLockEnabledFlowPage and then API_CMFlowPage
                    // to callback.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled")) 
                        callback("WriteLockEnabledFlowPage");

                    if (Controller.Device.IsFeatureEnabled("IsCMEnabled")) 
                        callback("API_CMFlowPage");

                    if (Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled"))
                        callback("API_GSVEnabledFlowPage");

                    // "IsAPMEnabled" is among the requested feature names above.
                    if (Controller.Device.IsFeatureEnabled("IsAPMEnabled"))
                        callback("API_APMEnabledFlowPage");

                        // When IsDeviceTBAUTO is enabled, 1 is stored in DeviceMode before the
                        // option page name is passed below; the option pages treat any non-null
                        // DeviceMode as a reason to go through the out-of-service flow.
                        if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                            Controller.SetObject("DeviceMode", 1);

                    if (Controller.Device.IsFeatureEnabled("IsAPIEnabled"))
                            callback("API_DiableOptionFlowPage");

                    if (!Controller.Device.IsFeatureEnabled("IsAPIEnabled"))
                        callback("API_EnableOptionFlowPage");

                }
                else
                {
                    // A failed read logs and passes only BadStatusFeaturePage; none of the feature
                    // tests run.
                    _Log.Error("APIGetFlow:OnNext: Features not enabled.", LogType.FileOnly);
                    callback("BadStatusFeaturePage");
                    
                }
            }, deviceFeatures);
        }
    }
}
