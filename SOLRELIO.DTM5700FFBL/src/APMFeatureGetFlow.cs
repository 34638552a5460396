/*
 * Chooses which page the APM features wizard opens with. ReadFeatures first refreshes the listed
 * feature flags. The device flags are then tested in a fixed priority order, and the name of the
 * first matching flow page is handed to the callback; a failed read yields BadStatusFeaturePage.
 * When the block is in auto mode it also stores "ModeVal", which later pages check to decide
 * whether auto mode must be restored.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    //Name- 5700-FF-APM-Features Get Flow
    /*
    EDD Methods addressed in this class are:
    Features Get Flow Method
    */
    public class APMFeatureGetFlow : MethodPage
    {
        public APMFeatureGetFlow(ILogger logger)
            : base(logger)
        {

        }

        /// <summary>
        /// Order matters because each test returns on its first match. A write lock wins over
        /// everything, then a GSV coil without the TMR gas license, then CM, then API, then the
        /// auto-mode cases, then plain APM enabled or disabled. For example, a GSV coil with the
        /// gas license also on skips the GSV page and falls through to the later tests.
        /// </summary>
        public override void GetFlow(UI.GenericCallback callback)
        {
            ReadFeatures ReadFeatures = new ReadFeatures(Controller, _Log);
            // These names are handed to VerifyFeatureRead; IsPhysicalWriteLockEnabled is tested
            // below but is not in this list.
            List<string> features = new List<string> { "IsWriteLockEnabled", "IsCMEnabled", "IsGSVCoilEnabled", "IsAPIEnabled", "IsAPMTBAUTO", "IsAPMNetOilEnabled", "IsAPMTMREnabled", "IsAPMSingleLiquidEnabled", "IsAPMEnabled", "IsAPMTMRGasLicensed"};

            ReadFeatures.VerifyFeatureRead((resultCallback) =>
            {
                if (resultCallback)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("APMFeatureGetFlow:OnNext: Controller Not Found, Controller is null", LogType.ExceptionLog);
                        return;
                    }

                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback("APM_WriteLockFlowPage");
                        return;
                    }
                    if (Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled") && Controller.Device.IsFeatureEnabled("IsAPMTMRGasLicensed") == false) 
                    {
                        callback("APM_GSVEnabledFlowPage");
                        return;
                    }

                    if (Controller.Device.IsFeatureEnabled("IsCMEnabled"))
                    {
                        callback("APM_CMFlowPage");
                        return;
                    }
                    if (Controller.Device.IsFeatureEnabled("IsAPIEnabled"))
                    {
                        callback("APM_APIEnabledFlowPage");
                        return;
                    }
                    // In auto mode the APM enabled flag only decides between the disable-option
                    // and enable pages. Both branches store ModeVal first so the chosen flow knows
                    // to return the block to auto.
                    if (Controller.Device.IsFeatureEnabled("IsAPMTBAUTO") && !Controller.Device.IsFeatureEnabled("IsAPMEnabled"))
                    {
                        Controller.SetObject("ModeVal",DTM5700FFConstants.ModeAuto);
                        callback("APM_DiableOptionFlowPage");
                        return;
                    }
                    if (Controller.Device.IsFeatureEnabled("IsAPMTBAUTO") && Controller.Device.IsFeatureEnabled("IsAPMEnabled"))
                    {
                        Controller.SetObject("ModeVal", DTM5700FFConstants.ModeAuto);
                        callback("APM_FeatureEnableFlowPage");
                        return;
                    }
                    // With the block not in auto, APM enabled versus not enabled picks the enable
                    // or the disable-option page without storing ModeVal.
                    if (Controller.Device.IsFeatureEnabled("IsAPMEnabled"))
                    {
                        callback("APM_FeatureEnableFlowPage");
                        return;
                    }
                    if (!Controller.Device.IsFeatureEnabled("IsAPMEnabled"))
                    {
                        callback("APM_DiableOptionFlowPage");
                        return;
                    }
                    callback("BadStatusFeaturePage");
                }
                else
                {
                    // Any failure of the feature read, whatever its cause, leads to the same
                    // bad-status page.
                    _Log.Error("APIGetFlow:OnNext: Features not enabled.", LogType.ExceptionLog);
                    callback("BadStatusFeaturePage");

                }

            }, features);
        }

    }
}
