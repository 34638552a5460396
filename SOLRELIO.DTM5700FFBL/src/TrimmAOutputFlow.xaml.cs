/*
 * Chooses the first page of the mA output trim from three device features. Either write lock,
 * software or physical, leads to WriteLockEnabledFlowPage. A device transducer block in AUTO
 * stores "blockmodeVal" and goes to EnableOOSPage. Otherwise the trim starts directly at
 * TrimmAEntryPage. If the feature read fails, the flow goes to CancelPage.
 */
using SOLRELIO.Util;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using System.Collections.Generic;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for TrimmAOutputFlow.xaml
    /// </summary>
    /// 
    public class TrimmAOutputFlow : MethodPage
    {
        public TrimmAOutputFlow(ILogger logger)
            : base(logger)
        {

        }

        public override void GetFlow(GenericCallback callback)
        {

            // ReadFeatures gets the controller and logger; the features to refresh are passed with
            // the call below.
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            List<string> features = new System.Collections.Generic.List<string>();
            features.Add("IsDeviceTBAUTO");
            features.Add("IsWriteLockEnabled");
            features.Add("IsPhysicalWriteLockEnabled");

            readFeatures.VerifyFeatureRead(delegate(bool resultCallBack)
            {

                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallBack)
                {
                    // Either lock blocks the trim, and this is checked before the block mode, so a
                    // locked device never reaches the mode change.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") == true
                        || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled") == true)
                    {
                        callback.Invoke("WriteLockEnabledFlowPage");
                    }

                    else if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO") == true)
                    {
                        // Records that the block started in AUTO, so later pages know the mode has
                        // to be restored.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback.Invoke("EnableOOSPage");
                    }
                    else
                    {
                        // The block is already out of AUTO, so the out-of-service page is skipped.
                        callback.Invoke("TrimmAEntryPage");
                    }
                }
                else
                {
                    _Log.Error("TrimmAOutputFlow :: GetFlow : Features are not enabled.", LogType.FileOnly);
                    callback.Invoke("CancelPage");
                }
            }, features);
        }

    }
}
