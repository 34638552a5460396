/*
 * On Next, this page puts the measurement block into OOS mode and, only after that succeeds,
 * writes VOL_FLOW_TYPE as 0. The write is nested inside the success branch of ChangeToOOSMode.
 * GSVReturnToAutoModePage is registered as the abort method between the two steps. A failed mode
 * change queues NotAbleToSetOOS, a missing or erroring write response queues BadStatusAbortPage,
 * and a good write queues GSV_IsDisabledFlowPage. Each outcome adds its page before invoking the
 * callback.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Delegates;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
   public class GSVToDisableDeviceOutOfService : MethodPage
    {
       private ILogger _Logger;
       public GSVToDisableDeviceOutOfService(ILogger logger)
           : base(logger)
       {
           _Logger = logger;
       }

       public override void OnNext(LoadNextCallback callback)
       {
           // Both the controller and the wizard are required; if either is missing the callback is
           // not invoked.
           if(Controller == null || Wizard==null)
           {
               _Log.Error("GSVToDisableDeviceOutOfService:OnNext: Controller is null", LogType.Application);
               return;
           }

            // Only Back and Cancel stay available while the two asynchronous steps run.
            this.Wizard.SetActionButtonState(MethodPageButtonState.BackCancel);

               ChangeBlockModeStatus blockMode = new ChangeBlockModeStatus(Controller,_Logger);
               if(blockMode != null)
               {
                    blockMode.ChangeToOOSMode(delegate(bool resultCallback)
                    {
                        if(Controller == null || Wizard == null)
                            return;
                        if (false == resultCallback)
                        {
                            // If the block could not be taken out of service, nothing is written
                            // and no abort method is registered.
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Measurement TB target value", LogType.Application);
                            Wizard.AddMethodPage("NotAbleToSetOOS");
                            callback.Invoke();
                            return;
                        }
                        else
                        {
                            // The abort method is registered as soon as the block is out of
                            // service and before the write, so it stays registered even if the
                            // write then fails; the ReturnToAutoEnabled pages remove it again.
                            Wizard.AddAbortMethod("GSVReturnToAutoModePage", true);

                            ItemValueCollection itemValues = new ItemValueCollection();
                            itemValues.Add(new ItemValue("VOL_FLOW_TYPE", 0));
                            // Only the priority is set on this context; GSVDisableOption also sets
                            // OperationMode.Online for the same write.
                            Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, itemValues,
                            delegate(WriteResponse gsvwriteResponse)
                            {
                                if (Controller == null || Wizard == null)
                                    return;
                                // A null response or result collection ends at BadStatusAbortPage;
                                // the collection is not searched for a VOL_FLOW_TYPE entry here.
                                if (gsvwriteResponse == null || gsvwriteResponse.ResultCollection == null || Controller == null)
                                {
                                    _Log.Error("GSVToDisableDeviceOutOfService:OnNext: gsvwriteResponse or Controller is null", LogType.Application);
                                    this.Wizard.AddMethodPage("BadStatusAbortPage");
                                    callback.Invoke();
                                    return ;
                                }
                                // The whole Status is passed to IsError here, whereas
                                // GSVDisableOption passes Status.Code.
                                if (StatusCode.IsError(gsvwriteResponse.Status))
                                {
                                    _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Measurement TB target value", LogType.Application);
                                    this.Wizard.AddMethodPage("BadStatusAbortPage");
                                    callback.Invoke();
                                    return;
                                }
                                else
                                {
                                    this.Wizard.AddMethodPage("GSV_IsDisabledFlowPage");
                                    callback.Invoke();
                                    return;
                                }

                            });
                            
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
               }

       }

    }
}
