namespace SOLRELIO.DTM5700FFBL
{
    using System.Collections.Generic;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Controls;

    /// <summary>
    /// Decides the first page of the previous-zero flow from the device features it reads.
    /// </summary>
    public class PreviousZeroFlow : MethodPage
    {
        #region Constructor

        public PreviousZeroFlow(ILogger logger)
            : base(logger)
        {
        }

        #endregion

        #region Public Methods

        public override void GetFlow(GenericCallback callback)
        {
            ReadFeatures readfeatures = new ReadFeatures(Controller, _Log);
            List<string> deviceObjects = new List<string>();
            // check for the feature measurement transducer block in auto mode.
            deviceObjects.Add("IsMeasurementTBAUTO");
            // check for the feature writelock enable.
            deviceObjects.Add("IsWriteLockEnabled");

            // Read the features in the blocks available in the context, if any, by executing
            // a transaction for it
            readfeatures.VerifyFeatureRead(delegate(bool resultCallBack)
            {
                // If controller or device is null, do nothing
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }
                if (resultCallBack)
                {
                    // Write lock is tested first, so a locked device never reaches the mode
                    // change, even when the block is in automatic mode.
                    if ((Controller.Device).IsFeatureEnabled("IsWriteLockEnabled"))
                    {
                        callback("WriteLockEnabledFlowPage");
                    }
                    else if ((Controller.Device).IsFeatureEnabled("IsMeasurementTBAUTO"))
                    {
                        // This records that the block was in automatic mode, with 8 as the mode
                        // value. Later pages test only whether this object exists, to decide
                        // whether to return the block to automatic mode.
                        Controller.SetObject("blockmodeVal", DTM5700FFConstants.ModeAuto);
                        callback("EnableOOSPage");
                    }
                    else
                    {
                        callback("PreviousZeroPage");
                    }
                }
                else
                {
                    _Log.Error("PreviousZeroFlow :: GetFlow : Features is not enabled.", LogType.FileOnly);
                    callback("BadStatusAbortPage");
                }
            }, deviceObjects);
        }
        #endregion
    }
}
