/*
 * Enter enables the widget and offers Next. OnNext writes 13 to TOT_INV_CON and routes the wizard
 * from the per-item result. StartInventory_2_StartedFlowPage is queued when the TOT_INV_CON entry
 * exists with a non-error status, and BadStatusAbortPage in every other answered case. The
 * callback always follows the queued page.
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
    internal class StartInventory2Individually : MethodPage
    {
        public StartInventory2Individually(ILogger logger)
            : base(logger)
        {

        }
        public override void Enter()
        {
            if (this.Wizard == null)
            {
                // Enter does nothing when no wizard is attached.
                return;
            }
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            ItemValueCollection itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue("TOT_INV_CON", 13));
            Controller.WriteAsync(new OperationContext(),
                itemValues,
               delegate(WriteResponse writeResponse)
               {
                   // In this delegate a lost wizard or controller ends handling silently, with no
                   // log entry and no callback.
                   if (Wizard == null || Controller == null)
                       return;
                   // A null response or result collection is handled as a failed write.
                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       Wizard.AddMethodPage("BadStatusAbortPage");
                       callback.Invoke();
                       return;
                   }
                   // A missing TOT_INV_CON entry also ends at BadStatusAbortPage, through the else
                   // branch below.
                   if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                   {
                       if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                       {
                           _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Start Inventory 2 target value", LogType.Application);
                           Wizard.AddMethodPage("BadStatusAbortPage");
                           callback.Invoke();
                           return;
                       }
                       else
                       {
                           Wizard.AddMethodPage("StartInventory_2_StartedFlowPage");

                           // The Next button is set again before the callback loads the started
                           // page.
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
