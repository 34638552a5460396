/*
 * Chooses the first page of the mode-change wizard from device feature flags. It asks ReadFeatures
 * to verify the write-lock flag and the AUTO/OOS flag pair of each transducer block and the
 * resource block. When the verification reports success, it routes to WriteLockPage if write lock
 * is enabled and to WarningMessagePage otherwise. A failed verification routes to
 * BadStatusAbortPage.
 */
using System.Collections.Generic;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Core;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    public class ChangeModeStatusOptionFlow : MethodPage
    {
        /// <summary>
        /// Intializes a new instance of the ChangeModeStatusOptionFlow class
        /// </summary>
        public ChangeModeStatusOptionFlow(ILogger logger)
            : base(logger)
        {
        }
        #region Public Methods

        /// <summary>
        /// Get the flow
        /// </summary>
        /// <param name="callback">callback method</param>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // Without a controller or device the callback is never called, so no first page is
            // chosen.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            ReadFeatures readFeature = new ReadFeatures(Controller, _Log);

            // One AUTO/OOS pair per block. Pages such as ChangeMeasurementModeStatus later test
            // these names through IsFeatureEnabled.
            List<string> enabledfeaturelist = new List<string>();

            enabledfeaturelist.Add("IsWriteLockEnabled");
            enabledfeaturelist.Add("IsMeasurementTBAUTO");
            enabledfeaturelist.Add("IsMeasurementTBOOS");
            enabledfeaturelist.Add("IsDeviceTBAUTO");
            enabledfeaturelist.Add("IsDeviceTBOOS");
            enabledfeaturelist.Add("IsTotalizerInventoryTBAUTO");
            enabledfeaturelist.Add("IsTotalizerInventoryTBOOS");
            enabledfeaturelist.Add("IsMVTBAUTO");
            enabledfeaturelist.Add("IsMVTBOOS");
            enabledfeaturelist.Add("IsPMTBAUTO");
            enabledfeaturelist.Add("IsPMTBOOS");
            enabledfeaturelist.Add("IsCMTBAUTO");
            enabledfeaturelist.Add("IsCMTBOOS");
            enabledfeaturelist.Add("IsAPMTBAUTO");
            enabledfeaturelist.Add("IsAPMTBOOS");
            enabledfeaturelist.Add("IsResourceBlockAUTO");
            enabledfeaturelist.Add("IsResourceBlockOOS");

            // A true result means ReadFeatures reported success, after which the individual flags
            // are queried with IsFeatureEnabled.
            readFeature.VerifyFeatureRead(new ResultCallback((bool resultCallback) =>
            {
                // Checked again because the verification completes asynchronously and the page may
                // have been torn down meanwhile.
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }
                if (resultCallback)
                {
                    // Write lock takes precedence over any block-mode state.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockPage");
                    }
                    else
                    {
                        callback("WarningMessagePage");
                    }
                }
                else
                {
                    // Any verification failure ends the flow on the abort page.
                    _Log.Error("APIGetFlow:OnNext: Features not enabled.");
                    callback("BadStatusAbortPage");
                }
            }), enabledfeaturelist);
        }
        #endregion Public Methods
    }
}
