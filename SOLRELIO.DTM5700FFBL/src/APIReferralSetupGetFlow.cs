/*
 * Decides which page starts the referral setup by first verifying two device features and then
 * testing them in order. Write lock wins over PMTBAUTO, and when neither is enabled the flow goes
 * straight to choosing the table number. A failed feature check routes to the feature error page.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;
namespace SOLRELIO.DTM5700FFBL
{
    public class APIReferralSetupGetFlow : MethodPage
    {
        public APIReferralSetupGetFlow(ILogger logger) : base(logger)
        {
            
        }

        public override void GetFlow(GenericCallback callback)
        {

            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            List<string> ListOfFeatureString = new List<string>();

            ListOfFeatureString.Add("IsWriteLockEnabled"); ;
            ListOfFeatureString.Add("IsPMTBAUTO");

            // The callback receives a page name; if the controller is gone after a successful
            // check, it is never called.
            readFeatures.VerifyFeatureRead(new ResultCallback((bool resultCallBack) =>
            {
                if (resultCallBack)
                {
                    if (Controller == null || Controller.Device == null)
                        return;
                    // Checked first, so a write-locked device never reaches the mode change even
                    // when PMTBAUTO is also enabled.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("API_WriteLockFlowPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsPMTBAUTO"))
                    {
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);//Intentionally making in auto mode to change to OOS mode
                        callback("EnableOOSPage");
                    }
                    else
                    {
                        callback("APIChooseTabNumPage");
                    }
                }
                else
                {
                    _Log.Error("APIReferralSetupGetFlow :: GetFlow : Features are not enabled.", LogType.FileAndUI);
                    callback("BadStatusFeaturePage");
                }
            }), ListOfFeatureString);
        }
    }

}
