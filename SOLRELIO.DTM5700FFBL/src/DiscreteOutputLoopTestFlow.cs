/*
 * Chooses the first page of the discrete output loop test from the device's lock features. GetFlow
 * reads the write-lock and physical write-lock features through ReadFeatures and passes a page
 * name to the callback: either the write-lock page or DiscreteOutputEntryPage. A failed read goes
 * to MethodCancelledPage.
 */
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System.Collections.Generic;
using System.Windows.Threading;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class DiscreteOutputLoopTestFlow : MethodPage
    {

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteOutputLoopTestFlow"/> class.
        /// </summary>         
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public DiscreteOutputLoopTestFlow(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures _Features = new ReadFeatures(Controller, _Log);
            List<string> features = new List<string>();
            features.Add(DeviceFeatures.IsWriteLockEnabled.ToString());
            features.Add(DeviceFeatures.IsPhysicalWriteLockEnabled.ToString());
            _Features.VerifyFeatureRead(resultCallback =>
            {
                if (resultCallback)
                {
                    // If the controller or device is null once the read completes, the callback is
                    // not invoked and no page is chosen.
                    if ((null != Controller) && (null != Controller.Device))
                    {
                        // Either lock alone is enough to route to the write-lock page. The test
                        // starts at DiscreteOutputEntryPage only when both are off.
                        if (Controller.Device.IsFeatureEnabled(DeviceFeatures.IsWriteLockEnabled.ToString()) || Controller.Device.IsFeatureEnabled(DeviceFeatures.IsPhysicalWriteLockEnabled.ToString()))
                        {
                            callback.Invoke(DTM5700FFBLPages.WriteLockEnabledFlowPage.ToString());
                        }
                        else
                        {
                            callback.Invoke(DTM5700FFBLPages.DiscreteOutputEntryPage.ToString());
                        }
                    }
                }
                else
                {
                    // A failed feature read cancels the method, whereas the totalizer flow sends a
                    // failed read to the bad-status page.
                    _Log.Error("DiscreteOutputLoopTestFlow ::Flow: Features not enabled.");
                    callback.Invoke(DTM5700FFBLPages.MethodCancelledPage.ToString());
                }
            }, features);
        }
    }
}
