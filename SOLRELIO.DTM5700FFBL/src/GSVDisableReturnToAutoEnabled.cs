/*
 * On Next, when ModeVal is present, this page replaces the disabled-status label with the
 * auto-mode label and drops GSVReturnToAutoModePage as the abort method. It then asks
 * ChangeBlockModeStatus to return the measurement block to auto. A failed change queues
 * NotAbleToSetAUTO, and a successful one just invokes the callback. Without ModeVal the wizard
 * goes to MethodCompletePage.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
   public class GSVDisableReturnToAutoEnabled : MethodPage
    {
       private LoadNextCallback _CallBack;
       private ILogger _Logger = null;
       public GSVDisableReturnToAutoEnabled(ILogger logger)
            : base(logger)
       {
           _Logger = logger;
       }

       public override void OnNext(LoadNextCallback callback)
       {
           // A device is also required here; if it or the controller is missing, the callback
           // never runs and the page stays put.
           if(Controller == null || Controller.Device == null)
           {
               _Log.Error("GSVDisableReturnToAutoEnabled:OnNext: Controller is null", LogType.Application);
               return;
           }

           object readResult = Controller.GetObject("ModeVal");

           if (readResult != null)
           {
               HideOrShowControl("GSV_DisabledStatus_method", false);
               HideOrShowControl("GSV_AutoModelabel_method", true);
               // This undoes the abort registration made by GSVToDisableDeviceOutOfService before
               // this page performs the same auto-mode change that GSVReturnToAutoModePage would
               // perform.
               Wizard.RemoveAbortMethod("GSVReturnToAutoModePage");

               ChangeBlockModeStatus blockMode = new ChangeBlockModeStatus(Controller,_Logger);
               if(blockMode != null)
               {
                   blockMode.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {
                        // A result that arrives after the page lost its controller or wizard is
                        // ignored.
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
                            // On success no page is added; invoking the callback alone lets the
                            // wizard advance.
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
       /// Only StaticTextBlock controls found by name are toggled; anything else is skipped.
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
