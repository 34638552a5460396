/*
 * When the controller holds a ModeVal object, Next swaps the visible message labels and asks
 * ChangeBlockModeStatus to put the measurement block back in auto. It then queues NotAbleToSetAUTO
 * or MethodCancelledPage, depending on the result of that change. Without ModeVal,
 * MethodCancelledPage is queued at once. In each branch that reaches the wizard, the page is added
 * before the callback is invoked, so the callback loads the page just queued.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
   public class GSVBadStatusAbort : MethodPage
    {
       private LoadNextCallback _CallBack;
       /// <summary>
       /// Kept only to pass on to ChangeBlockModeStatus; this class logs through the base class's
       /// _Log.
       /// </summary>
       private ILogger _Logger;
       public GSVBadStatusAbort(ILogger logger)
           : base(logger)
       {
           _Logger = logger;
       }

       public override void OnNext(LoadNextCallback callback)
       {
           // Without a controller nothing is queued and the callback is not invoked, so the wizard
           // stays on this page.
           if(Controller == null)
           {
               _Log.Error("GSVBadStatusAbort:OnNext: Controller is null", LogType.Application);
               return;
           }
               object readResult = Controller.GetObject("ModeVal");
           if (readResult != null)
           {
               // Only Back and Cancel are offered while the asynchronous mode change is pending.
               this.Wizard.SetActionButtonState(MethodPageButtonState.BackCancel);
               HideOrShowControl("BadStatusAbortMessage", false);
               HideOrShowControl("GSV_AutoModelabel_BadStatusAbort_method", true);
               //If device is OOS mode, then change device block target mode back to auto.
               ChangeBlockModeStatus blockMode = new ChangeBlockModeStatus(Controller,_Logger);
               if(blockMode != null)
               {
                    // The two strings after the delegate are the enum descriptions of the
                    // measurement TB target and actual parameters, which identify what
                    // ChangeBlockModeStatus writes and reads.
                    blockMode.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {
                        // The result arrives asynchronously; if the page has lost its controller
                        // or wizard by then, the result is dropped and the callback is never
                        // invoked.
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
                            this.Wizard.AddMethodPage("MethodCancelledPage");
                            callback.Invoke();
                            return;
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
               }

           }
           else
           {
               this.Wizard.AddMethodPage("MethodCancelledPage");
               callback.Invoke();
           }
       }

       /// <summary>
       /// Visibility changes only when the named control exists and is a StaticTextBlock; a missing
       /// name or another control type is ignored without logging.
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
