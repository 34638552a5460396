/*
 * Picks the entry page of temperature calibration from two device features read through
 * ReadFeatures. Write lock wins first. Otherwise an IsMeasurementTBAUTO block stores
 * DTM5700FFConstants.ModeAuto under "blockmodeVal" on the controller and goes to EnableOOSPage.
 * Any other block goes straight to TemperatureOffsetPage. If the feature read fails, it goes to
 * CancelPage.
 */
using System.Collections.Generic;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class TemperatureCalibrationFlow : MethodPage
    {
        public TemperatureCalibrationFlow(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Controller and Device are checked before the read result, so a null there returns
        /// without any page even when the read failed.
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            // To check feature supports of the device
            ReadFeatures readFeatures = new ReadFeatures(Controller, _Log);
            List<string> items = new List<string>();
            items.Add("IsMeasurementTBAUTO");
            items.Add("IsWriteLockEnabled");
            readFeatures.VerifyFeatureRead((resultCallBack) =>
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }
                if (resultCallBack)
                {
                    // Write lock is tested before block mode, so a locked device never reaches the
                    // mode change.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback(TemperatureCalibrationPageName.WriteLockEnabledFlowPage.ToString());
                    }
                    else if (Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        // The mode value is stored on the controller before routing to
                        // EnableOOSPage.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback(TemperatureCalibrationPageName.EnableOOSPage.ToString());
                    }
                    else
                    {
                        // Neither locked nor in auto mode, so no mode change is needed and the
                        // offset page comes next.
                        callback(TemperatureCalibrationPageName.TemperatureOffsetPage.ToString());
                    }
                }
                else
                {
                    // A failed feature read cancels the method without checking either feature.
                    _Log.Error("TemperatureCalibrationFlow :: GetFlow : Features are not enabled.");
                    callback(TemperatureCalibrationPageName.CancelPage.ToString());
                    return;
                }
            }, items);
        }
    }
}
