/*
 * Picks the first page of the matrix-load method from device features that ReadFeatures reads on
 * demand. GetFlow passes the feature names to VerifyFeatureRead. In its callback it checks them in
 * a fixed order and hands one page name to the callback. When the IsDeviceTBAUTO feature is on, it
 * also stores DTM5700FFConstants.ModeAuto under blockmodeVal, the controller object that the CM
 * pages compare with ModeAuto.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FFBL
{
    public class LoadMatrixFileFlow : MethodPage
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadMatrixFileFlow" /> class.
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method.</exception>
        public LoadMatrixFileFlow(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        /// <summary>
        /// Gets the flow of the method
        /// </summary>
        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures objReadFeatures = new ReadFeatures(Controller, _Log);
            List<string> fetureList = new List<string>();
            fetureList.Add("IsDeviceTBAUTO");
            fetureList.Add("IsWriteLockEnabled");
            fetureList.Add("IsCMEnabled");
            // IsCMEnabled asks the CM licence too.
            fetureList.Add("IsCMFeatureLicensed");
            fetureList.Add("IsPhysicalWriteLockEnabled");

            //// Verify the device features
            objReadFeatures.VerifyFeatureRead(delegate(bool resultCallBack)
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

                if (resultCallBack)
                {
                    // Write locks are checked first, so either lock wins over every other feature;
                    // for example a physical write lock with CM enabled still yields
                    // WriteLockEnabledFlowPage.
                    if (Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                        return;
                    }
                    else if (!Controller.Device.IsFeatureEnabled("IsCMEnabled"))
                    {
                        callback("CMFeatureNotEnabledPage");
                        return;
                    }

                    // Only when IsDeviceTBAUTO is on does the flow pass through EnableOOSPage and
                    // record ModeAuto; otherwise it starts at LoadMatrixPage directly.
                    if (Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
                    {
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback("EnableOOSPage");
                    }
                    else
                    {
                        callback("LoadMatrixPage");
                    }
                }
                else
                {
                    // A failed feature read starts the method at CancelPage.
                    _Log.Error("LoadMatrixFileFlow :: GetFlow : Features are not enabled.", LogType.Application);
                    callback("CancelPage");
                }
            }, fetureList);
        }
    }
}
