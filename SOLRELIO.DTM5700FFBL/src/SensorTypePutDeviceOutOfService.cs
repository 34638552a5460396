/*
 * Takes the measurement transducer block out of service when Next is pressed, then continues to
 * sensor type selection. The mode change is handed to ChangeBlockModeStatus together with the
 * string ids of the block's target and actual mode parameters. The wizard callback is called only
 * from that change's completion delegate. On failure, NotAbleToSetOOS is added. On success,
 * SensorTypeReturnToAutoModePage is first registered as an abort method, and then
 * SensorTypeSelectionFlowPage is added.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Change device to OOS mode
    /// </summary>
    public class SensorTypePutDeviceOutOfService : SOLRELIO.Controls.MethodPage 
    {
        /// <summary>
        /// Logger handed to ChangeBlockModeStatus, kept apart from the base _Log used for this
        /// page's own errors.
        /// </summary>
        private SOLRELIO.Util.ILogger _Logger;

        /// <summary>
        /// constructor
        /// </summary>
        public SensorTypePutDeviceOutOfService(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            // Stored here because the helper is created later, in OnNext.
            _Logger = logger;
        }

        /// <summary>
        /// finish button
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("SensorTypePutDeviceOutOfService:OnNext: Controller is Null", LogType.FileOnly);
                return;
            }

            // Sets the action buttons to the Cancel state before the asynchronous mode change
            // starts.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ChangeBlockModeStatus changeBlockStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockStatus != null)
            {
                changeBlockStatus.ChangeToOOSMode(delegate(bool resultCallback)
                    {
                        if ((Controller == null) || (Wizard == null))
                        {
                            return;
                        }

                        // if the TB cant be changed to OOS, add the failure page
                        if (!resultCallback)
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Measurement TB target value", LogType.FileOnly);

                            // No abort method is registered on this path; only the failure page is
                            // queued.
                            Wizard.AddMethodPage("NotAbleToSetOOS");                            
                            callback();
                            return;
                        }

                        // on success, add the return page and the probe selection page
                        Wizard.AddAbortMethod("SensorTypeReturnToAutoModePage", true);
                        // The abort method is added before the next page, so it is already in
                        // place while the selection pages run.
                        Wizard.AddMethodPage("SensorTypeSelectionFlowPage");
                        callback();
                    }
                    // convert the enun values to its string ids 
                    , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString()
                    , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());

            }


        }
    }
}
