/*
 * Chooses the first page of GSV setup from three device features read through ReadFeatures. The
 * checks run in order: write lock first, then a disabled GSV coil, then whether the measurement
 * block is in Auto. The Auto case stores blockmodeVal = ModeAuto in the controller's object store
 * and goes to EnableOOSPage. Otherwise the flow continues to GSVVariablesPage. A failed feature
 * read goes to CancelPage.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Device;
    using SOLRELIO.Client;
    using SOLRELIO.Core;
    using SOLRELIO.DTM;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Common;
    using System.Windows;

    /// <summary>
    /// Utility flow for GSVSetup
    /// </summary>
    public class GSVSetupFlow : MethodPage
    {
        #region Constructors

        /// <summary>
        /// GSVSetupFlow constructors.
        /// </summary>
        /// <param name="logger"></param>
        public GSVSetupFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called to get the next page.
        /// </summary>
        /// <param name="callback"></param>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            ReadFeatures readfeature = new ReadFeatures(Controller, _Log);
			List<string> items = new List<string>();
            items.Add("IsMeasurementTBAUTO");
			items.Add("IsGSVCoilEnabled");
            items.Add("IsWriteLockEnabled");

			readfeature.VerifyFeatureRead(new ResultCallback(delegate(bool resultCallBack)
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

				// Write lock is tested before the coil feature, so a locked device reaches the
				// write-lock page even when the coil is disabled.
				if(resultCallBack)
				{
					//Checking for Write Lock
					if(this.Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
					{
						callback.Invoke("WriteLockEnabledFlowPage");
                        return;
					}
					else if (!this.Controller.Device.IsFeatureEnabled("IsGSVCoilEnabled"))
                    {
						callback.Invoke("GSVFeatureNotEnabled");
                        return;
                    }
					else //checking for measure tb is AUTO
					{
						if (this.Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
						{
							// Stored before the callback so the key exists for later pages.
							// FourthPointCalibrationStatus.OnNext tests only whether blockmodeVal
							// is non-null when deciding to switch back to Auto.
							this.Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
							callback.Invoke("EnableOOSPage");
						}
						else
						{
							callback.Invoke("GSVVariablesPage");
						}
					}
				}
				else // if any of the features are not available
				{
					_Log.Error("GSVSetupFlow :: GetFlow : Features are not enabled.", LogType.FileOnly);
					callback.Invoke("CancelPage");
				}
			}), items);
        }

		#endregion
    }
}
