using System.Collections.Generic;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Class to check if Write Lock is Enabled
    /// </summary>
    internal class ReturnAllToServiceGetFlow : MethodPage
    {
        /// <summary>
        /// Constructor of Class
        /// </summary>
        /// <param name="logger"> objects of ILogger interface, which will be used to self log </param>
        public ReturnAllToServiceGetFlow(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Verify if the Write Lock is enabled before loading next Page
        /// </summary>
        /// <param name="callback">GenericCallback delegate object</param>
        public override void GetFlow(GenericCallback callback)
        {
            // Without a controller no feature read is attempted and no page is chosen.
            if (Controller == null)
            {
                return;
            }

            var ReadFeatures = new ReadFeatures(Controller, _Log);
            var listFeatures = new List<string>
            {
                "IsWriteLockEnabled",
            };

            ReadFeatures.VerifyFeatureRead((bool resultCallback) =>
            {
                if (Controller == null || Controller.Device == null)
                {
                    _Log.Error("ReturnAllToServiceMode:OnEnter(): Controller Not Found, Controller is null", LogType.Application);
                    return;
                }
                if (resultCallback)
                {
                    // A write-locked device is routed to the lock page before any warning or
                    // service change is offered.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockFlowPage");
                        return;
                    }

                    callback("WarningPage");
                    return;
                }
                else
                {
                    // If the write lock state cannot be read, the method is cancelled rather than
                    // proceeding to the warning page.
                    _Log.Error("ReturnAllToServiceMode::GetFLow(): Features not read.", LogType.Application);
                    callback("MethodCancelledPage");
                    return;
                }

            }, listFeatures);
        }
    }
}
