/*
 * Picks the first page of the license upload method. It asks ReadFeatures to read three device
 * features. If the read fails, BadStatusFeaturePage follows. If either write-lock feature is
 * enabled, WriteLockEnabledFlowPage follows. Otherwise the transducer block mode decides: a block
 * in auto must first be taken out of service, and one already out of service goes straight to
 * licence selection. The "DeviceMode" controller object stored here is what
 * UploadPermanentKeyAbort later checks to decide whether auto mode must be restored.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadGetFlow : MethodPage
    {
        public UploadGetFlow(ILogger logger)
        : base(logger)
        {
            //Empty constructor
        }

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures features = new ReadFeatures(Controller, _Log);
            // These names must match the ones checked with IsFeatureEnabled below.
            List<string> lstFeatures = new List<string>();
            lstFeatures.Add("IsWriteLockEnabled");
            lstFeatures.Add("IsDeviceTBAUTO");
            lstFeatures.Add("IsPhysicalWriteLockEnabled");
            features.VerifyFeatureRead((bool resultCallback) =>
            {
                if (resultCallback)
                {
                    // Without a controller or device, callback is never called and no flow is
                    // chosen.
                    if (Controller == null || Controller.Device == null)
                        return;
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else
                    {
                        if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                        {
                            // Storing Service records that the method itself changes the mode, so
                            // a later abort returns the block to auto.
                            Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                            callback("UploadPageOutOfService");
                        }
                        else // device mode is OOS
                        {
                            // The block is already out of service; storing Auto means the abort
                            // page leaves the mode alone.
                            Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                            callback("UploadSelectLicencePage");
                        }
                    }
                }
                else
                {
                    // A failed feature read sends the user to the bad-status page rather than
                    // guessing a flow.
                    _Log.Error("UploadGetFlow:OnNext: Features not enabled.", LogType.FileOnly);
                    callback("BadStatusFeaturePage");
                }
            }, lstFeatures);
        }
    }
}
