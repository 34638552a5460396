/*
 * Drives a wizard page that offers to stop alert simulation on the device. Entering enables the
 * widget and the Next button. OnNext then checks which of two button items the user set to "True".
 * Continue writes 1 to FD_SIMULATE asynchronously; from the write result it either clears the
 * queue and shows the disable-confirmation page, or queues the bad-status abort page. Cancel
 * clears the queue and shows the method-complete page. Each branch that queues a page also invokes
 * the loader callback so the wizard moves on.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class DisableAlertSimulation : MethodPage
    {
        public DisableAlertSimulation(ILogger logger)
            : base(logger)
        {
        }
        
        public override void Enter()
        {
            // Without a wizard there is nothing to enable, so the page stays as it was.
            if (Wizard == null) 
                return ;

            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
            
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                _Log.Error("DisableAlertSimulation:OnNext: Controller Not Found, Controller is null", LogType.Application);
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("DisableAlertSimulation::OnNext: Wizard is null", LogType.Application);
                return;
            }

            // The button state changes to Cancel before any branch runs, so it is already in place
            // while the asynchronous write is pending.
            Wizard.SetActionButtonState(SOLRELIO.UI.MethodPageButtonState.Cancel);

            SOLRELIO.UI.IWidgetController controller = Controller;
            
            DataItemCollection fieldItems = controller.BindableItemCollection;

            if (fieldItems == null)
            {
                _Log.Error("DisableAlertSimulation:OnNext:Failed to navigate, BindableItemCollection is null",LogType.Application);
                return;
            } 
            // Button states are compared through their string form, so a boolean true UserValue
            // matches because its ToString is "True". A null or missing item falls through to the
            // next check. If both buttons read "True", Continue wins because it is tested first.
            if ((fieldItems.Contains("btn_Continue")) && (fieldItems["btn_Continue"].UserValue != null) && (fieldItems["btn_Continue"].UserValue.ToString() == "True"))
            {
                ItemValueCollection valueCollection = new ItemValueCollection();
                valueCollection.Add(new ItemValue("FD_SIMULATE", 1));
                // The variable is null just before the call, so the ?? expression assigns and
                // passes the lambda below for this single write.
                DeviceWriteCallback deviceWriteCallback = null;
                controller.WriteAsync(new OperationContext { Priority = Core.Priorities.Normal }, valueCollection, deviceWriteCallback ?? (deviceWriteCallback = (apiWriteResponse) =>
                                                                               {
                                                                                   // A missing response, a missing result collection,
                                                                                   // or a controller that has gone away during the
                                                                                   // write are all treated as failure and routed to the
                                                                                   // abort page.
                                                                                   if (apiWriteResponse == null || apiWriteResponse.ResultCollection == null || Controller == null)
                                                                                   {
                                                                                       Wizard.AddMethodPage("BadStatusAbortPage");
                                                                                       callback();
                                                                                       return;
                                                                                   }
                                                                                   // Only a result entry for FD_SIMULATE counts as an
                                                                                   // answer; a response without it falls through to the
                                                                                   // abort page at the end of the lambda.
                                                                                   if (apiWriteResponse.ResultCollection.Contains("FD_SIMULATE"))
                                                                                   {
                                                                                       if (Common.StatusCode.IsError(apiWriteResponse.ResultCollection["FD_SIMULATE"].StatusCode))
                                                                                       {
                                                                                           _Log.Error("DisableAlertSimulation::OnNext:Failed to write Alert Condition value", LogType.Application);
                                                                                           Wizard.AddMethodPage("BadStatusAbortPage");
                                                                                           callback();
                                                                                            return;
                                                                                       }
                                                                                       // Clearing the queued pages first makes the
                                                                                       // confirmation page the only one that follows.
                                                                                       Wizard.RemoveAllPages();
                                                                                        if (Wizard == null)
                                                                                        {
                                                                                            _Log.Error("DisableAlertSimulation :: OnNext : Wizard is null.", LogType.Application);
                                                                                            return;
                                                                                        }
                                                                                        Wizard.AddMethodPage("AlertSimulationDisablePage");
                                                                                        callback();
                                                                                        return;
                                                                                   }                                                                                   
                                                                                   Wizard.AddMethodPage("BadStatusAbortPage");
                                                                                   callback();
                                                                               }));
            }

            else if ((fieldItems.Contains("btn_cancel")) && (fieldItems["btn_cancel"].UserValue != null) && (fieldItems["btn_cancel"].UserValue.ToString() == "True"))
            {
                // Cancelling also clears any queued pages, so the method ends on the completion
                // page.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("DisableAlertSimulation :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
            }
            else
            {
                // Neither button reported "True", or their items are absent, so the page is
                // treated as failed and routed to the abort page.
                _Log.Error("DisableAlertSimulation::OnNext:Cannot Find Controls", LogType.Application);
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();

            }

        }
    }
}
