/*
 * This is the enabled-status counterpart of GSVDisableReturnToAutoEnabled. With ModeVal present,
 * Next hides GSV_EnabledStatus_method, shows the auto-mode label, removes the
 * GSVReturnToAutoModePage abort method and requests the auto-mode change. On failure
 * NotAbleToSetAUTO is queued; on success the callback runs with nothing queued. Without ModeVal
 * the flow ends at MethodCompletePage.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
   public class GSVEnabledReturnToAutoEnabled : MethodPage
    {
       private ILogger _Logger = null;
       public GSVEnabledReturnToAutoEnabled(ILogger logger)
            : base(logger)
       {
           _Logger = logger;
       }

       public override void OnNext(LoadNextCallback callback)
       {
           // Unlike the disabled-status page, only the controller is checked here, not
           // Controller.Device.
           if(Controller == null)
           {
               _Log.Error("GSVEnabledReturnToAutoEnabled:OnNext: Controller is null", LogType.Application);
               return;
           }

           object readResult = Controller.GetObject("ModeVal");

           if (readResult != null)
           {
               HideOrShowControl("GSV_EnabledStatus_method", false);
               HideOrShowControl("GSV_AutoModelabel_method", true);
               // The abort method is removed before the switch, so a cancel after this point no
               // longer brings up the separate return-to-auto page.
               Wizard.RemoveAbortMethod("GSVReturnToAutoModePage");
               ChangeBlockModeStatus blockMode = new ChangeBlockModeStatus(Controller,_Logger);
               if(blockMode != null)
               {
                    blockMode.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {
                        // The asynchronous result is ignored if the controller or wizard is gone
                        // by the time it arrives.
                        if(Controller == null || Wizard == null)
                            return;

                        if (false == resultCallback)
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Measurement TB target value", LogType.Application);
                            Wizard.AddMethodPage("NotAbleToSetAUTO");
                            callback.Invoke();
                            return;
                        }
                        else
                        {
                            // No page is queued on success; the wizard's next step comes from its
                            // own flow.
                            callback.Invoke();
                            return;
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
               }

           }
           else
           {
                Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
           }
           
       }

       /// <summary>
       /// A name that is not found, or a control that is not a StaticTextBlock, leaves the UI
       /// unchanged.
       /// </summary>
       private void HideOrShowControl(string name, bool status)
       {
           IControl statusControl = Controller.GetControl(name);
           if (statusControl != null)
           {
               StaticTextBlock existingControl = statusControl as StaticTextBlock;
               if (existingControl != null)
               {
                   existingControl.Visible = status;
               }
           }
       }

    }
}
