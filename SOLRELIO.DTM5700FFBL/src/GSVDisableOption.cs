/*
 * This page offers a yes/no choice and routes the wizard from the answer. A Yes with a ModeVal
 * object present goes to GSV_DisableDeviceOutOfServiceFlowPage. A Yes without ModeVal writes
 * VOL_FLOW_TYPE as 0 online, and the write result picks GSV_IsDisabledFlowPage or
 * BadStatusAbortPage. Any other answer ends at MethodCompletePage. Enter enables the input widget
 * and shows only Next, and the write path turns the widget off before writing.
 */
using System;
using System.Linq;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Delegates;
using SOLRELIO.Client;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Data;
namespace SOLRELIO.DTM5700FFBL
{
    public class GSVDisableOption : MethodPage
    {
        public GSVDisableOption(ILogger logger)
            : base(logger)
        {
        }

        public override void Enter()
        {
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if(Controller == null)
            {
                _Log.Error("GSVDisableOption:OnNext: Controller is null", LogType.Application);
                return;
            }

            // ModeVal is read up front, but it only matters on the Yes path.
            object readResult = Controller.GetObject("ModeVal");


            // The page's bound UI items carry the user's answer; without them no route can be
            // chosen and the callback is not invoked.
            var ItemColl = Controller.BindableItemCollection;
            if (ItemColl == null)
            {
                _Log.Error("GSV_DisableOption:OnNext:Failed to navigate, BindableItemCollection is null", LogType.Application);
                return;
            }

            // Yes counts only when btn_Yes exists and its UserValue string is exactly "True"; a
            // null value, a different string or a missing item all fall through to
            // MethodCompletePage.
            if (ItemColl.Contains("btn_Yes") && ItemColl["btn_Yes"].UserValue != null && ItemColl["btn_Yes"].UserValue.ToString() == "True")
            {
                //If device is already in OOS mode, then fetch disabler status
                if (readResult != null)
                {
                    this.Wizard.AddMethodPage("GSV_DisableDeviceOutOfServiceFlowPage");
                    callback.Invoke();
                    return;
                }
                // The input widget is turned off so the answer cannot change while the
                // asynchronous write is pending.
                this.Wizard.IsWidgetEnabled = false;
                ItemValueCollection itemValues = new ItemValueCollection();
                itemValues.Add(new ItemValue("VOL_FLOW_TYPE", 0));
                Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, itemValues,
                delegate(WriteResponse gsvwriteResponse)
                {
                    if (Controller == null || this.Wizard == null)
                        return;
                    // A missing response, a missing result collection, or a collection without a
                    // VOL_FLOW_TYPE entry is all treated like a failed write.
                    if (gsvwriteResponse == null || gsvwriteResponse.ResultCollection == null || 
                        !(gsvwriteResponse.ResultCollection.Contains("VOL_FLOW_TYPE")))
                    {
                        _Log.Error("GSVDisableOption:OnNext: gsvwriteResponse or Controller is null", LogType.Application);
                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();                        
                        return;
                    }
                    // Only the overall response status code decides success here; the per-item
                    // entry is checked for presence only.
                    if (StatusCode.IsError(gsvwriteResponse.Status.Code))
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
            else
            {
                this.Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }
                      
        }

    }
}
