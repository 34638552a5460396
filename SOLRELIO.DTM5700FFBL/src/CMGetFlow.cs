/*
 * Decides which pages the custom characterization method shows by reading a set of device features
 * and routing on their values. GetFlow passes the feature names to ReadFeatures. When the reads
 * finish, its callback checks each feature in turn and passes a page name to callback for each
 * match, so one pass can yield several names. A failed read goes to a bad-status page instead.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System.Collections.Generic;

    using SOLRELIO.Controls;
    using SOLRELIO.Device;
    using SOLRELIO.Util;


    internal class CMGetFlow : MethodPage
    {


        #region Constructors


        public CMGetFlow(ILogger logger)
            : base(logger)
        {

        }


        #endregion
        #region MethodPage Overrides

        /// <summary>
        /// Navigate to up and down for Custom Characterization Method
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // A fresh reader per call, so its pending list and completion flag start empty each
            // time GetFlow runs.
            ReadFeatures _readFeatures = new ReadFeatures(Controller, _Log);
            List<string> requiredFeatures = new List<string>();
            // Every feature tested below is in this list, so none is tested unread.
            requiredFeatures.Add("IsWriteLockEnabled");
            requiredFeatures.Add("IsAPIEnabled");
            requiredFeatures.Add("IsGSVCoilEnabled");
            requiredFeatures.Add("IsAPMEnabled");
            requiredFeatures.Add("IsCMEnabled");
            requiredFeatures.Add("IsCMFeatureLicensed");
            requiredFeatures.Add("IsDeviceTBAUTO");
            requiredFeatures.Add("IsPhysicalWriteLockEnabled");
            // The lambda runs at once when every feature is already initialized or a name is
            // unknown; otherwise it runs from a later feature-read event.
            _readFeatures.VerifyFeatureRead(new ResultCallback((resultFeatureRead) =>             
            {
                // A missing controller or device ends the flow with a log entry and no page name,
                // whatever the read result.
                if (Controller == null || Controller.Device == null)
                {
                    _Log.Error("CMGetFlow:OnNext: Controller Not Found, Controller is null", LogType.FileOnly); 
                    return;
                }
                if (resultFeatureRead)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("CMGetFlow:OnNext: Controller Not Found, Controller is null", LogType.FileOnly); 
                        return;

                    }
                    // None of these branches returns, so a write-locked device still reaches the
                    // checks below.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback("CM_WriteLockFlowPage");
                    }
                    if (Controller.Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        callback("CM_APIEnabledFlowPage");
                    }
                    if (Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled"))
                    {
                        callback("CM_GSVEnabledFlowPage");
                    }
                    // Is APM Option enabled? if yes then go to Page CM_APMEnabledFlowPage page
                    if (Controller.Device.IsFeatureEnabled("IsAPMEnabled"))
                    {
                        callback("CM_APMEnabledFlowPage");
                    }
                    // Stores 1 under DeviceMode on the controller; no page name is passed for this
                    // feature.
                    if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                    {
                        Controller.SetObject("DeviceMode", 1);
                    }

                    // One of these last two calls fires on each successful read: an enabled option
                    // leads to the disable page, a disabled one to the enable page.
                    if (Controller.Device.IsFeatureEnabled("IsCMEnabled"))
                    {
                        callback("CM_DisableOptionFlowPage");
                    }
                    if (!Controller.Device.IsFeatureEnabled("IsCMEnabled"))
                    {
                        callback("CM_EnableOptionFlowPage");
                    }
                   
                }
                else
                {
                    _Log.Error("CMGetFlow:OnNext: Features not enabled.", LogType.FileOnly);
                    callback("BadStatusFeaturePage");
                }
            }), requiredFeatures);
                      
        }
        #endregion
    }
}
