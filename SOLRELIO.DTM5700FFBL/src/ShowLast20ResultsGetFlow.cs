/*
 * Chooses the first page of the show-last-20-results wizard. It asks ReadFeatures to verify only
 * IsWriteLockEnabled. On success it routes to MV_WriteLockFlowPage when write lock is on and to
 * UploadMessagePage otherwise. On failure it routes to MethodCancelledPage.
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
using SOLRELIO.FoundationFieldbus;
using System.Resources;

namespace SOLRELIO.DTM5700FFBL
{
    public class ShowLast20ResultsGetFlow : MethodPage
    {

        #region Constructor
        /// <summary>
        /// Intializes a new instance of the ShowLast20ResultsGetFlow class
        /// </summary>
        /// <param name="logger"></param>
        public ShowLast20ResultsGetFlow(ILogger logger)
            : base(logger)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Get the flow
        /// </summary>
        /// <param name="callback">callback method</param>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // Unlike the option flow for mode changes, there is no controller check before
            // constructing ReadFeatures; the check happens inside the callback.
            ReadFeatures readFeature = new ReadFeatures(Controller, _Log);

            List<string> enabledfeaturelist = new List<string>();
            enabledfeaturelist.Add("IsWriteLockEnabled");

            readFeature.VerifyFeatureRead(new ResultCallback((bool resultCallback) =>
            {
                // If the controller or device is gone, the error is logged and the callback is
                // never called, so no page is chosen.
                if (Controller == null || Controller.Device == null)
                {
                    _Log.Error("SelectOutputBehaviour:OnEnter(): Controller Not Found, Controller is null");
                    return;
                }

                if (resultCallback)
                {
                    // Write lock takes precedence over the upload path.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("MV_WriteLockFlowPage");
                    }
                    else
                    {
                        callback("UploadMessagePage");
                    }
                }
                else
                {
                    // A failed verification ends on the cancelled page rather than an abort page.
                    _Log.Error("SelectOutputBehaviour::GetFLow(): Features not read.");
                    callback("MethodCancelledPage");
                }
            }), enabledfeaturelist);
        }

        #endregion

    }
}
