/*
 * Makes one wizard page drive a single device write. Enter enables the widget and the Next state.
 * OnNext writes the fixed value 46 to TOT_INV_CON, inspects the result in the completion handler,
 * and queues ResetInventory_7_ResettedFlowPage or BadStatusAbortPage before calling the load
 * callback.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    internal class ResetInventory7Individually : MethodPage
    {
        public ResetInventory7Individually(ILogger logger) : base(logger) { }

        public override void Enter()
        {
            if (Wizard == null)
                return;

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
                return;

            // One item is written, and the handler inspects only that item's result.
            ItemValueCollection itemValues = new ItemValueCollection();
            itemValues.Add(new ItemValue("TOT_INV_CON", 46));

            Controller.WriteAsync(new OperationContext(), itemValues, delegate (WriteResponse writeResponse)
            {
                // The handler runs after the asynchronous write, so both references are verified
                // again first.
                if (Wizard == null || Controller == null)
                    return;

                // If the response or its result collection is null, the step aborts. The abort
                // page is added and the callback is invoked.
                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }

                // The success page is queued only when the entry exists with a non-error status.
                // An absent entry and an error status both lead to the abort page.
                if (writeResponse.ResultCollection.Contains("TOT_INV_CON"))
                {
                    if (StatusCode.IsError(writeResponse.ResultCollection["TOT_INV_CON"].StatusCode))
                    {
                        _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Reset Inventory 7 target value");
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    Wizard.AddMethodPage("ResetInventory_7_ResettedFlowPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    callback();
                    return;
                }
                else
                {
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }
            });
        }
    }
}
