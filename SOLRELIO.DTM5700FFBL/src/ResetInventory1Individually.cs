/*
 * Enter enables the widget and shows Next. OnNext writes 40 to TOT_INV_CON and, once the write
 * answers, queues ResetInventory_1_ResettedFlowPage or BadStatusAbortPage before invoking the
 * callback. Success needs a response with a result collection that contains a TOT_INV_CON entry
 * whose own status code is not an error.
 */
using System;
using System.Linq;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Core;
using SOLRELIO.Device;
using SOLRELIO.Delegates;
using SOLRELIO.Util;


namespace SOLRELIO.DTM5700FFBL
{
    internal class ResetInventory1Individually : MethodPage
    {
        public ResetInventory1Individually(ILogger logger)
            : base(logger)
        {
        }
        public override void Enter()
        {
            // With no wizard attached, the failure is logged and the button state is left
            // untouched.
            if (this.Wizard == null)
            {
                _Log.Error("ResetInventory1Individually::Enter:Controller is null", LogType.Application);
                return;
            }
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // If the controller or wizard is missing, nothing is written and the callback is not
            // invoked.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("ResetInventory1Individually::OnNext:Controller is null", LogType.Application);
                return;
            }
            ItemValueCollection itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue("TOT_INV_CON", 40));
            // A default OperationContext is used, with no priority or operation mode set.
            Controller.WriteAsync(new OperationContext(),
                itemValues,
               delegate(WriteResponse writeResponse)
               {
                   if (Wizard == null || Controller == null)
                   {
                       _Log.Error("ResetInventory1Individually::OnNext:Controller is null", LogType.Application);
                       return;
                   }
                   // A missing response or result collection is treated as a failed write.
                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       Wizard.AddMethodPage("BadStatusAbortPage");
                       callback.Invoke();
                       return;
                   }
                   // Success is judged on the TOT_INV_CON entry's own status code; if the entry is
                   // missing, the write counts as failed.
                   if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                   {
                       if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                       {
                           _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Inventory 1 target value", LogType.Application);
                           Wizard.AddMethodPage("BadStatusAbortPage");
                           callback.Invoke();
                           return;
                       }
                       else
                       {
                           Wizard.AddMethodPage("ResetInventory_1_ResettedFlowPage");
                           // Next is set again before the result page loads.
                           this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
                           callback.Invoke();
                           return;
                       }
                   }
                   else
                   {
                       Wizard.AddMethodPage("BadStatusAbortPage");
                       callback.Invoke();
                       return;
                   }
               }
            );

        }

    }
}
