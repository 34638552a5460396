/*
 * This page performs the return to auto as soon as it is entered, not on Next. It limits the
 * buttons to Back and Cancel, asks ChangeBlockModeStatus for auto mode, and reports the result by
 * toggling three static labels. On failure it offers Next; on success it offers Finish. No page is
 * queued and no callback is involved. GSVToDisableDeviceOutOfService registers this page as the
 * abort method, and the two ReturnToAutoEnabled pages remove it.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
   public class GSVReturnToAutoModePage : MethodPage
    {
       private ILogger _Logger;
       public GSVReturnToAutoModePage(ILogger logger)
           : base(logger)
       {
           _Logger = logger;
       }

       public override void Enter()
       {
           // Without a controller no mode change is attempted and the buttons are left as they
           // were.
           if(Controller== null)
           {
               _Log.Error("GSVReturnToAutoModePage:OnNext: Controller is null", LogType.Application);
               return;
           }
               this.Wizard.SetActionButtonState(MethodPageButtonState.BackCancel);

               ChangeBlockModeStatus blockMode = new ChangeBlockModeStatus(Controller,_Logger);
               if(blockMode != null)
               {
                    blockMode.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {
                        if(Controller == null || Wizard == null)
                            return;
                        if (false == resultCallback)
                        {
                            _Log.Error("GSVReturnToAutoModePage::Enter:Failed to write Device TB target value", LogType.Application);
                            // On failure both the progress and cancelled labels are hidden, so
                            // only the failure label remains visible.
                            HideOrShowControl("Returntoautomode", false);
                            HideOrShowControl("MethodCancelled", false);
                            HideOrShowControl("MeasurementTB_blk_not_out_label_failed", true);
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            return;
                        }
                        else
                        {
                            // The failure label is hidden explicitly so it cannot stay visible
                            // beside the cancelled message on success.
                            HideOrShowControl("MeasurementTB_blk_not_out_label_failed", false);

                            HideOrShowControl("Returntoautomode", false);
                            HideOrShowControl("MethodCancelled", true);
                            // Finish replaces Back and Cancel once the block is back in auto.
                            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
               }

       }
        /// <summary>
        /// The control is changed only when it is found and is a StaticTextBlock.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
       {
           IControl ReAssignsControl = Controller.GetControl(name);
           if (ReAssignsControl != null)
           {
               StaticTextBlock existingControl = ReAssignsControl as StaticTextBlock;
               if (existingControl != null)
               {
                   existingControl.Visible = status;
               }
           }
       }
    }
}
