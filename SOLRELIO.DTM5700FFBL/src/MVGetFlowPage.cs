using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Meter Verification Get Flow Page for Execute Flow . This cs file is used as common file for both central and Local Controller.
    /// </summary>
    public class MVGetFlowPage : MethodPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public MVGetFlowPage(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Shows the landing page for Local Controller When
        ///  a) Write Lock is not active
        ///  b) Write Lock is active or Write Lock is broken
        /// Shows the Central Controller landing page, with link to Local Controller
        ///  a) The device is connected to a Output Card, The Output card channel 
        ///     did not accept the connection, in such a case, show the central controller format
        /// </summary>
        /// <param name="callback"></param>
        public override void GetFlow(GenericCallback callback)
        {
            // All four features are read first because the landing page depends on each of them.
            var readFeatures = new ReadFeatures(Controller,_Log);
            List<string> features = new List<string>();
            features.Add("IsWriteLockEnabled");
            features.Add("IsMVTBAUTO");
            features.Add("IsEnhancedCoreProcessorConnected");
            features.Add("IsSensorFailed");

            readFeatures.VerifyFeatureRead(delegate(bool resultCallback)
            {
                if (Controller == null || Controller.Device == null)
                {
                    _Log.Error("SelectOutputBehaviour:OnEnter(): Controller Not Found, Controller is null", LogType.Application);
                    return;
                }
                // The checks run in order and the first match decides the page: write lock, then
                // no enhanced core processor, then sensor failure, then output selection.
                if (resultCallback)
                {
                    // IsWriteLockEnabled
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        // Load Locked Page if the device is completly locked
                        callback("MV_WriteLockFlowPage");
                        return;
                    }

                    // Verification requires the enhanced core processor, so its absence diverts
                    // before the sensor state is checked.
                    if (Controller.Device.IsFeatureEnabled("IsEnhancedCoreProcessorConnected") == false)
                    {
                        callback("EhnacedCoreprocessorNotConnctedPage");
                        return;
                    }

                    if (Controller.Device.IsFeatureEnabled("IsSensorFailed"))
                    {
                        callback("SensorFailedPage");
                        return;
                    }

                    // Load SelectOutputBehaviour
                    callback("SelectOutputBehaviour");
                    return;
                }
                else
                {
                    // If the features cannot be read, the method is cancelled instead of guessing
                    // the device state.
                    _Log.Error("SelectOutputBehaviour::GetFLow(): Features not read.", LogType.Application);

                    // Invoke Method Cancelled Page
                    callback("MethodCancelledPage");
                    return;
                }
            }, features);
        }
    }
}
