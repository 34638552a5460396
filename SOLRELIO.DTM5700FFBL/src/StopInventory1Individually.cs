/*
 * Enter enables the widget and shows Next. OnNext checks for a controller and wizard, writes 26 to
 * TOT_INV_CON, and after the response queues StopInventory_1_StoppedFlowPage or BadStatusAbortPage
 * before invoking the callback. Only a present TOT_INV_CON entry whose status is not an error
 * counts as success.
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
    internal class StopInventory1Individually : MethodPage
    {
        public StopInventory1Individually(ILogger logger)
            : base(logger)
        {
            
        }
        public override void Enter()
        {
            if (this.Wizard == null)
            {
                  // Enter returns without logging when no wizard is attached.
                  return;
            }
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // If the controller or wizard is missing, the failure is logged and nothing is
            // written, so the wizard does not advance.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("StopInventory1Individually::OnNext:Controller is null", LogType.Application);
                return;
            }
            ItemValueCollection itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue("TOT_INV_CON", 26));
            Controller.WriteAsync(new OperationContext(),
                itemValues,
               delegate(WriteResponse writeResponse)
               {
                   // If the controller or wizard is gone when the response arrives, handling stops
                   // quietly without invoking the callback.
                   if (Wizard == null || Controller == null)
                       return;
                   // A null response or result collection sends the wizard to BadStatusAbortPage.
                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       Wizard.AddMethodPage("BadStatusAbortPage");
                       callback.Invoke();
                       return;
                   }
                   // Success is taken from the TOT_INV_CON entry's own status code, not the
                   // response's overall status; a missing entry counts as failed.
                   if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                   {
                       if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                       {
                           _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Stop Inventoty 1 target value", LogType.Application);
                           Wizard.AddMethodPage("BadStatusAbortPage");
                           callback.Invoke();
                           return;
                       }
                       else
                       {
                           Wizard.AddMethodPage("StopInventory_1_StoppedFlowPage");

                           // Next is set again before the stopped page loads.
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
