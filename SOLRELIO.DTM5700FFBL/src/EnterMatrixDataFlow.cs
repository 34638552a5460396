/*
 * Chooses the first page of the matrix-data entry method from four device features read through
 * ReadFeatures. The checks run in a fixed priority: write lock, then matrix lock, then block in
 * AUTO, then block out of service. The cancel page is chosen when none of them apply or when the
 * read fails.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Device;
namespace SOLRELIO.DTM5700FFBL
{
    public class EnterMatrixDataFlow : MethodPage
    {
        public EnterMatrixDataFlow(ILogger logger)
            : base(logger)
        {
        }

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);

            List<string> propertyNameList = new List<string>();
            propertyNameList.Add("IsCMMatrixLocked");
            propertyNameList.Add("IsWriteLockEnabled");
            propertyNameList.Add("IsCMTBAUTO");
            propertyNameList.Add("IsCMTBOOS");

            readFeatures.VerifyFeatureRead((resultCallBack) =>
            {
                // When the controller or device is gone, the wizard callback is never called, so
                // no page is chosen.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }
                else if (resultCallBack)
                {
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsCMMatrixLocked"))
                    {
                        callback("ConcMatrixlockedPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsCMTBAUTO"))
                    {
                        // Recording ModeAuto here is what later tells the complete and abort pages
                        // to return the block to automatic mode.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback("EnableOOSPage");
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsCMTBOOS"))
                    {
                        // A block already out of service needs no mode change, so data loading
                        // starts directly and nothing is recorded for a restore.
                        callback("LoadMatrixDataPage");
                    }
                    else
                    {
                        callback("CancelPage");
                    }
                }

                else 
                {
                    _Log.Error("ResetMatrixDataFlow :: GetFlow : Features are not enabled.", LogType.FileOnly);
                    callback("CancelPage");
                }
            }, propertyNameList);
        }
    }
}
