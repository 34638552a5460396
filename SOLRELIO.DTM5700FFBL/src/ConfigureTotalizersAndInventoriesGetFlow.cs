/*
 * Chooses the first page of the totalizers and inventories method from device features. GetFlow
 * reads the write-lock and TBAUTO features through ReadFeatures, then passes a page name to the
 * callback. A set write lock goes to the write-lock page; otherwise the out-of-service page or the
 * selection page is chosen by TBAUTO, and a failed read goes to the bad-status page. It also
 * stores "DeviceMode" on the controller, which the write and return-to-auto pages later parse to
 * decide their own routes.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using System.Collections.Generic;

using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.Util;
using SOLRELIO.Core;

namespace SOLRELIO.DTM5700FFBL
{
    internal class ConfigureTotalizersAndInventoriesGetFlow : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureTotalizersAndInventoriesGetFlow"/> class.
        /// </summary>         
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public ConfigureTotalizersAndInventoriesGetFlow(ILogger logger)
            : base(logger)
        {
        }
        #endregion
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures _Features = new ReadFeatures(Controller, _Log);
            List<string> features = new List<string>();
            features.Add(DeviceFeatures.IsWriteLockEnabled.ToString());
            //TBAUTO is supported so check if TBAUTO is enabled
            features.Add(DeviceFeatures.IsTotalizerInventoryTBAUTO.ToString());
            // Both feature names are read in one request. The callback's bool is true only when
            // the read succeeds, after which IsFeatureEnabled answers from the device.
            _Features.VerifyFeatureRead(resultCallback =>
            {
                if (resultCallback)
                {
                    // If the controller or device is null once the read completes, the callback is
                    // not invoked and no first page is chosen.
                    if (Controller == null || Controller.Device == null)
                    {
                        _Log.Error("ConfigureTotalizersAndInventoriesGetFlow: Controller is Null.");
                        return;
                    }
                    // Write lock is checked first, so it wins even when TBAUTO is also enabled,
                    // and in that case DeviceMode is not set at all.
                    if (Controller.Device.IsFeatureEnabled(DeviceFeatures.IsWriteLockEnabled.ToString()))
                    {
                        callback.Invoke(DTM5700FFBLPages.WriteLockEnabledFlowPage.ToString());
                    }
                    else
                    {
                        if (Controller.Device.IsFeatureEnabled(DeviceFeatures.IsTotalizerInventoryTBAUTO.ToString()))
                        {
                            // Storing Service here sends
                            // ConfigureTotalizersAndInventoriesWriteHotItems to the
                            // device-out-of-service page and lets the return-to-auto page run its
                            // mode change. Storing Auto sends them to MethodCompletePage and
                            // MethodCancelledPage instead.
                            Controller.SetObject("DeviceMode", (int)DeviceMode.Service);
                            callback.Invoke(DTM5700FFBLPages.ConfigureTotalizerAndInventoryPageOutOfService.ToString());
                        }
                        else
                        {
                            Controller.SetObject("DeviceMode", (int)DeviceMode.Auto);
                            callback.Invoke(DTM5700FFBLPages.ConfigureTotalizerAndInventorySelectionPage.ToString());
                        }
                    }
                }
                else
                {
                    _Log.Error("ConfigureTotalizersAndInventoriesGetFlow:OnNext: Features not enabled.");
                    callback.Invoke(DTM5700FFBLPages.BadStatusFeaturePage.ToString());
                }
            }, features);
        }
    }
}
