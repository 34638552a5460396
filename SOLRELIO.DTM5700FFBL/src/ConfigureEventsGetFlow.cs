/*
 * Chooses the first page of the configure-events method from the device's features. GetFlow asks
 * ReadFeatures to verify five named features. In the result callback it picks a page by priority:
 * an enabled write lock wins, then a device transducer block in auto, and otherwise event
 * selection directly. A failed feature check leads to the bad status feature page.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    public class ConfigureEventsGetFlow: MethodPage
    {
        public ConfigureEventsGetFlow(ILogger logger)
            : base(logger)
        {
        }

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);
            List<string> features = new List<string>();
            features.Add("IsWriteLockEnabled");
            features.Add("IsDeviceTBAUTO");
            features.Add("IsCMEnabled");
            features.Add("IsMeterVerificationFeatureLicensed");
            features.Add("IsEnhancedCoreProcessorConnected");

            readFeatures.VerifyFeatureRead(new ResultCallback(resultCallback =>
            {
                if ((null == Controller) || (null == Controller.Device))
                {
                    _Log.Error("ConfigureEventsGetFlow::Controller or Wizard is null", LogType.FileOnly | LogType.Application);
                    return;
                }
                if (resultCallback == true)
                {
                    // The checks run in order, so a write-locked device goes to the write lock
                    // page even when its block is in auto.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                    {
                        // The mode is stored as an int among the controller's shared objects
                        // before the out-of-service page is named; the other branch stores Auto
                        // instead.
                        Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                        callback("ConfigureEventsDeviceOutOfServicePage");
                    }
                    else
                    {
                        Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                        callback("ConfigureEventsSelectEhancedEventToConfigurePage");
                    }
                }
                else
                {
                    _Log.Error("ConfigureEventsGetFlow:OnNext: Features not enabled.", LogType.FileOnly | LogType.Application);
                    callback("BadStatusFeaturePage");
                }
            }), features);
        }
    }
}
