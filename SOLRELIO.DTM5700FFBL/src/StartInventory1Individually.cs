/*
 * Enter enables the widget and shows Next when a wizard is attached. OnNext writes 12 to
 * TOT_INV_CON. StartInventory_1_StartedFlowPage is queued only when the response holds a
 * TOT_INV_CON entry whose status is not an error; any other outcome queues BadStatusAbortPage. The
 * callback runs after the page is queued.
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
    internal class StartInventory1Individually : MethodPage
    {
        public StartInventory1Individually(ILogger logger)
            : base(logger)
        {

        }
        public override void Enter()
        {
            // Without a wizard, Enter returns silently, with no log entry.
            if (this.Wizard == null)
            {
                return;
            }
            this.Wizard.IsWidgetEnabled = true;
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            ItemValueCollection itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue("TOT_INV_CON", 12));
            // The write uses a default OperationContext, and its result is handled in the delegate
            // below.
            Controller.WriteAsync(new OperationContext(),
                itemValues,
               delegate(WriteResponse writeResponse)
               {
                   // If the page lost its wizard or controller before the response arrived, the
                   // result is logged and dropped, and the callback is not invoked.
                   if (Wizard == null || Controller == null)
                   {
                       _Log.Error("StartInventory1Individually::OnNext:Controller is null", LogType.Application);
                       return;
                   }
                   // A missing response or result collection goes straight to the abort page.
                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       Wizard.AddMethodPage("BadStatusAbortPage");
                       callback.Invoke();
                       return;
                   }
                   // Only the TOT_INV_CON entry's own status decides success; without that entry
                   // the write is treated as failed.
                   if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                   {
                       if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                       {
                           _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Start Inventory 1 target value", LogType.Application);
                           Wizard.AddMethodPage("BadStatusAbortPage");
                           callback.Invoke();
                           return;
                       }
                       else
                       {
                           Wizard.AddMethodPage("StartInventory_1_StartedFlowPage");
                           
                           // Next is reasserted before the started page is loaded.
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
