using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Determines confirgure real time clock method flow
    /// </summary>
    public class RealTimeClockConfigureGetFlow : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param.
        /// </summary> 
        public RealTimeClockConfigureGetFlow(Util.ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Invoke begins after Execute is Called on RealTimeClockConfigureAPMTotalGetFlow.
        /// Determine features enabled/disabled to decide flow
        /// </summary>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // Requests the write-lock, physical write-lock and TB out-of-service features before
            // branching; IsDeviceTBAUTO, tested below, is answered by the same
            // DeviceBlockStatusFeature as IsDeviceTBOOS, so reading that one reads it too.
            ReadFeatures rd = new ReadFeatures(Controller, _Log);
            List<string> lstFeatures = new List<string>();
            lstFeatures.Add(FeaturesEnum.IsWriteLockEnabled.ToString());
            lstFeatures.Add(FeaturesEnum.IsDeviceTBOOS.ToString());
            lstFeatures.Add(FeaturesEnum.IsPhysicalWriteLockEnabled.ToString());

            rd.VerifyFeatureRead((resultCallBack) =>
               {
                   if (Controller == null || Controller.Device == null) { return; }
                   if (resultCallBack)
                   {
                       // Either kind of write lock sends the flow to the write-lock page, so
                       // nothing further is written to a locked device.
                       if (Controller.Device.IsFeatureEnabled(FeaturesEnum.IsWriteLockEnabled.ToString()) || Controller.Device.IsFeatureEnabled(FeaturesEnum.IsPhysicalWriteLockEnabled.ToString()))
                       {
                           // Write lock takes priority over block mode; the TB auto check below is
                           // reached only when both locks are off.
                           callback("WriteLockFlowPage");
                       }
                       else if (Controller.Device.IsFeatureEnabled(FeaturesEnum.IsDeviceTBAUTO.ToString()))
                       {
                           /// Target value:Auto
                           Controller.SetObject(ContextFlags.blockmodeVal.ToString(), DTM5700FFConstants.ModeAuto);
                           // blockmodeVal is set only on this branch, and later pages treat a
                           // non-null value as meaning the block must be returned to auto at the
                           // end.
                           callback("ConfigureEnableOOSPage");
                       }
                       else
                       {
                           // With neither lock nor auto mode, the block mode is left untouched and
                           // blockmodeVal stays unset, so later pages skip the return to auto.
                           callback("TimeZonePage");
                       }
                   }
                   else
                   {
                       _Log.Error("RealTimeClockConfigureAPMTotalGetFlow :: GetFlow : Features is not enabled.", Util.LogType.Application);
                       // A failed feature read cancels the method instead of guessing which flow
                       // applies.
                       callback(NavigationPage.MethodCancelPage);
                   }
               }, lstFeatures);
        }
    }
}
