/*
 * Chooses the first page of this method flow. ReadFeatures reads four named device features, then
 * the enabled flags are tested in a fixed priority order and the chosen page name is passed to
 * callback. A failed read sends the flow to MethodCancelPage.
 */
using SOLRELIO.UI;
using SOLRELIO.Device;
using SOLRELIO.Util;
using System.Collections.Generic;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    public class ConfigureAPMTotalGetFlow : MethodPage
    {
        public ConfigureAPMTotalGetFlow(ILogger logger) : base(logger)
        {
        }
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures feature = new ReadFeatures(Controller, _Log);
            List<string> featuresCollection = new List<string>();
            featuresCollection.Add("IsAPMTBAUTO");        ///  Verify whether the APM TB is in Auto mode.
            featuresCollection.Add("IsWriteLockEnabled"); ///  Verify for Write Lock.
            featuresCollection.Add("IsAPMEnabled");       ///  Verify whether APM is enabled.
            featuresCollection.Add("IsAPMSingleLiquidLicensed"); ///  The APM licences, which IsAPMEnabled asks.

            // Example: with a write lock on and the APM TB in auto, WriteLockEnabledFlowPage wins
            // because write lock is tested first.
            feature.VerifyFeatureRead(new ResultCallback(delegate (bool resultCallBack)
            {
                if (resultCallBack)
                {
                    // If Controller or its Device is null at this point, callback is never invoked
                    // and no page is chosen.
                    if (Controller == null || Controller.Device == null)
                        return;
                    // Either write-lock feature being enabled is enough to route to the write-lock
                    // page.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsAPMTBAUTO"))
                    {
                        // Records ModeAuto under "blockmodeVal" on Controller before routing to
                        // the mode-change page.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback.Invoke("ConfifureAPMEnableOOSPage");
                    }
                    else if(Controller.Device.IsFeatureEnabled("IsAPMEnabled") == false)
                    {
                       // Reached only with no write lock and the APM TB not reported in auto.
                       callback.Invoke("APMAppNotEnablePage");
                    }
                    else
                    {
                        // No write lock, APM TB not in auto and APM enabled: goes straight to
                        // DateTimeSettingPage.
                        callback.Invoke("DateTimeSettingPage");
                    }
                }
                else
                {
                    _Log.Error("ConfigureAPMTotalGetFlow :: GetFlow : Features is not enabled.", LogType.FileOnly);
                    callback.Invoke("MethodCancelPage");
                }

            }), featuresCollection);
        }
    }
}
