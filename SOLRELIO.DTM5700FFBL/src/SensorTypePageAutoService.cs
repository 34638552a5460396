using System.Linq;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Change device to Auto Service mode
    /// </summary>
   public class SensorTypePageAutoService : SOLRELIO.Controls.MethodPage 
    {
        /// <summary>
        /// Declared but never assigned in this page.
        /// </summary>
        private SOLRELIO.UI.LoadNextCallback _CallBack;
        private SOLRELIO.Util.ILogger _Logger;

        /// <summary>
        /// Constructor
        /// </summary>
        public SensorTypePageAutoService(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {    
            _Logger = logger;
        }

        /// <summary>
        /// Enter event to disable Finish button
        /// </summary>
        public override void Enter()
        {
            if (Wizard == null)
            {
                return;
            }

            // disable finish buttons
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
        
            // check whether device is null
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SensorTypePageAutoService:OnNext: Controller is Null", LogType.FileOnly);
                return;
            }

            // display device in service mode
            this.HideOrShowControl("SensorType_device_inServiceMode", true);
                       
            ChangeBlockModeStatus changeBlockStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockStatus != null)
            {
                // Either outcome re-enables Finish only, so the user can always leave the page.
                changeBlockStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {
                        if ((Controller == null) || (Wizard == null))
                        {
                            return;
                        }

                        // if the TB cant be changed back from OOS, show the failed label
                        if (!resultCallback)
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);

                            // Both progress labels are hidden so only the failure label shows.
                            this.HideOrShowControl("SensorType_device_inServiceMode", false);
                            this.HideOrShowControl("SensorType_device_inServiceMode_Completed", false);
                            this.HideOrShowControl("TB_blk_not_Auto_label_Failed", true);

                            // enable finish button
                            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        
                        }

                        // on success, show the completed status.
                        else
                        {
                            this.HideOrShowControl("SensorType_device_inServiceMode", false);
                            this.HideOrShowControl("SensorType_device_inServiceMode_Completed", true);
                            // enable finish button
                            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        }
                    }
                    // convert the enun values to its string ids 
                    , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString()
                    , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());

            }

        }

        /// <summary>
        /// Enable / Hide the control
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowControl(string name, bool status)
        {
            // Missing controls or controls that are not StaticTextBlock are ignored without an
            // error.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock staticTextblock = control as StaticTextBlock;
                if (staticTextblock != null)
                {
                    staticTextblock.Visible = status;
                }
            }
        }
    }
}
