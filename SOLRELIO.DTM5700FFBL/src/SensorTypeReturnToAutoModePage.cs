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
    /// Page will be launched when Cancel/ Abort previous screens or any bad status
    /// </summary>
   public class SensorTypeReturnToAutoModePage : SOLRELIO.Controls.MethodPage 
    {
        private SOLRELIO.Util.ILogger _Logger;

        /// <summary>
        /// Constructor
        /// </summary>
        public SensorTypeReturnToAutoModePage(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Enter method to return to OOS if device is in OOS mode
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("SensorTypeReturnToAutoModePage:OnNext: Controller is Null", LogType.FileOnly);
                return;
            }

            // Without a stored mode the page returns before touching the buttons.
            object currentModeObj = Controller.GetObject("DeviceMode");
            if (currentModeObj == null)
            {
                return;
            }            
            
            // disable finish button
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            // check For OOS mode
            int currentModeValue = 0;            
            bool result = int.TryParse(currentModeObj.ToString(), out currentModeValue);

            // based upon the device mode, either set return to auto or just return.
            if (result)
            {
                // Only a block this method put out of service (mode 8) is written back to auto.
                if (currentModeValue == (int)DeviceMode.Service)
                {
                    ChangeBlockModeStatus changeBlockStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeBlockStatus != null)
                    {
                        changeBlockStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                            {
                                // verify that the pieces have not gone null in the meanwhile.
                                if ((Controller == null) || (Wizard == null))
                                {
                                    return;
                                }

                                // if the TB cant be changed back from OOS, show the return failed label
                                if (!resultCallback)
                                {
                                    _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.FileOnly);

                                    // Both the progress label and the cancelled label are hidden
                                    // so only the failure label shows.
                                    HideOrShowControl("Returntoautomode", false);
                                    HideOrShowControl("MethodCancelled", false);
                                    HideOrShowControl("MeasurementTB_blk_not_Auto_label_failed", true);
                                    // enable finish button
                                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                                }

                                    // on success, show the method canceled status.
                                else
                                {
                                    // The failure label is hidden too, in case it was shown
                                    // earlier.
                                    HideOrShowControl("MeasurementTB_blk_not_Auto_label_failed", false);
                                    HideOrShowControl("Returntoautomode", false);
                                    HideOrShowControl("MethodCancelled", true);
                                    // enable finish button
                                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                                }
                            }
                            // convert the enun values to its string ids 
                            , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString()
                            , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
                    }

                }
                else
                {
                    // The block was not taken out of service, so no mode write happens and the
                    // cancelled page is added directly.
                    Wizard.AddMethodPage("MethodCancelledPage");
                    // enable finish button
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                   
                }
            }
        }

        /// <summary>
        /// Hide or Enable the control status
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowControl(string name, bool status)
        {
            // Missing or non-StaticTextBlock controls are ignored.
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
