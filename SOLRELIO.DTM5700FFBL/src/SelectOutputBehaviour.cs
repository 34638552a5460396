/*
 * Runs the output-behaviour choice for meter verification and the step that takes the block out of
 * service. Enter sets the three radio items so that ContinueMeasuring is selected. OnNext stores
 * the chosen behaviour on the controller with SetObject("OutputBehaviour"). For ContinueMeasuring
 * it writes FRF_ONLINE_MV_START = 1, swaps two panels, waits two seconds on a thread-pool thread,
 * and moves to the in-progress page. For either held option it goes to the enable-OOS page when
 * IsMVTBAUTO is set, otherwise straight to the matching held page. MeterVerificationEnableOOS
 * switches the block to out-of-service mode, reads OutputBehaviour back, and picks the held page
 * from it, so it needs SelectOutputBehaviour to have run first.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Threading;
using System.Windows.Threading;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// 
    /// </summary>
    public class SelectOutputBehaviour : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="logger"></param>
        public SelectOutputBehaviour(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Default State 
        /// </summary>
        public override void Enter()
        {
            // Without a wizard or controller, the buttons and radio items are left untouched.
            if (Wizard == null || Controller == null)
            {
                _Log.Error("SelectOutputBehaviour::Enter(): Wizard is null.", LogType.Application);
                return;
            }

            // Turns the widget back on, because the test pages turn it off while their writes run.
            Wizard.IsWidgetEnabled = true;

            Wizard.SetActionButtonState(MethodPageButtonState.Finish);

            // Get the Hotted Item COllection
            DataItemCollection hotItemsCol = Controller.BindableItemCollection;

            // With no bindable collection, the radio items cannot be set, so the defaults below
            // are skipped.
            if (hotItemsCol == null)
            {
                _Log.Error("SelectOutputBehaviour::OnNext(): BindableItemCollection is null.", LogType.Application);
                return;
            }

            // All three radio items must exist. Otherwise none are set, which avoids a partly
            // reset group.
            if (!(hotItemsCol.Contains("ContinueMeasuring") && hotItemsCol.Contains("OutputHeldAtLastValue") && hotItemsCol.Contains("OutputHeldAtFault")))
            {
                _Log.Error("SelectOutputBehaviour::OnNext(): Radio buttons are not initialized.", LogType.Application);
                return;
            }

            // Sets Value rather than UserValue, making Continue Measuring the default choice.
            hotItemsCol["ContinueMeasuring"].Value = true;
            hotItemsCol["OutputHeldAtLastValue"].Value = false;
            hotItemsCol["OutputHeldAtFault"].Value = false;
         }

        /// <summary>
        /// If Continue Meas Mode is Selcted, no other Methods in the device should be there. The only Method for that map to MV method only
        /// If Any One of the Radio buttons are selected, show enable OOS Page and then the user should select the next page. 
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Device is needed later for the IsMVTBAUTO check, so both must be present.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("SelectOutputBehaviour::OnNext(): Controller is null.", LogType.Application);
                return;
            }

            // Get the Hotted Item COllection
            DataItemCollection hotItemsCol = Controller.BindableItemCollection;

            if (hotItemsCol == null)
            {
                _Log.Error("SelectOutputBehaviour::OnNext(): BindableItemCollection is null.", LogType.Application);
                return;
            }

            // The same three-item check as in Enter, because OnNext reads all three.
            if(!(hotItemsCol.Contains("ContinueMeasuring") && hotItemsCol.Contains("OutputHeldAtLastValue") && hotItemsCol.Contains("OutputHeldAtFault")))
            {
                _Log.Error("SelectOutputBehaviour::OnNext(): Radio buttons are not initialized.", LogType.Application);
                return;
            }

            // A null UserValue on any one item stops the page without navigating.
            if (hotItemsCol["ContinueMeasuring"].UserValue == null || hotItemsCol["OutputHeldAtLastValue"].UserValue == null || hotItemsCol["OutputHeldAtFault"].UserValue == null)
            {
                _Log.Error("SelectOutputBehaviour::OnNext(): None of the radio buttons are selected.", LogType.Application);
                return;
            }

            // Both the following methods cannot be true at a time
            if (Convert.ToBoolean(hotItemsCol["ContinueMeasuring"].UserValue) == true)
            {
                // The choice is stored as an int under "OutputBehaviour".
                // MeterVerificationEnableOOS reads it back with short.TryParse.
                Controller.SetObject("OutputBehaviour", (int)OutputBehaviourMethod.ContinueMeasuring);

                // set next/finish to cancel and allow the user to abort the setup
                Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

                // Disable, then Cancel, so that only Cancel is offered while the start write runs.
                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

                // Write with Non-Zero Value
                ItemValueCollection itemValueCollection = new ItemValueCollection();
                // A non-zero FRF_ONLINE_MV_START asks the device to start meter verification
                // online.
                itemValueCollection.Add(new ItemValue("FRF_ONLINE_MV_START", 1));

                // The write uses a default operation context, with no mode, priority or session
                // set.
                Controller.WriteAsync(new OperationContext(), itemValueCollection,
                   delegate(Client.WriteResponse writeResponse)
                   {
                       // Any missing piece stops the delegate with a log entry, and the callback
                       // is not called.
                       if (Controller == null || Wizard == null || writeResponse == null || writeResponse.ResultCollection == null)
                       {
                           _Log.Error("SelectOutputBehaviour :: OnNext : Controller is null.", LogType.Application);
                           return;
                       }

                       // Check Null
                       if (!writeResponse.ResultCollection.Contains("FRF_ONLINE_MV_START") || StatusCode.IsError(writeResponse.ResultCollection["FRF_ONLINE_MV_START"].StatusCode))
                       {
                           // Log
                           _Log.Error(String.Format("SelectOutputBehaviour :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code.ToString()), LogType.Application);

                           //Next will be bad Status Page
                           Wizard.AddMethodPage("BadStatusAbortPage");
                           // Success is judged by the FRF_ONLINE_MV_START item's own status, not
                           // by the response's overall status.
                           callback();
                           return;
                       }

                       //Hide the Dock panel
                       HideOrShowControl("Stack2", false);
                       // Stack2 is hidden and Stack3 shown before the delay, so the panel swap is
                       // visible for the two seconds.
                       HideOrShowControl("Stack3", true);
                       // The wait runs on a thread-pool thread, so the completion delegate returns
                       // at once instead of sleeping.
                       ThreadPool.QueueUserWorkItem(new WaitCallback(state =>
                       {
                           // Set 2 Sec Delay and Continue Flow.
                           MVSetDelay2Secs(callback);
                       }));
                   });
                // Return here so that a true ContinueMeasuring never reaches the held-value
                // checks, even if another item is also true.
                return;
            }
            // Checked only after ContinueMeasuring is false. The first true item in this order
            // decides the path.
            if (Convert.ToBoolean(hotItemsCol["OutputHeldAtLastValue"].UserValue) == true)
            {
                // Stored here so that the enable-OOS page can pick the held-at-last-value page
                // later.
                Controller.SetObject("OutputBehaviour", (int)OutputBehaviourMethod.OutputHeldAtLastValue);

                // Controller Has TBAUTO feature
                if (Controller.Device.IsFeatureEnabled("IsMVTBAUTO"))
                {
                    // With IsMVTBAUTO, the block is first taken out of service. The enable-OOS
                    // page then chooses the held page.
                    Wizard.AddMethodPage("EnableOOSPage");
                    callback();
                    return;
                }

                // Show the Next Page
                Wizard.AddMethodPage("HeldAtLastValuePage");
                // Without IsMVTBAUTO, the flow goes straight to the held-at-last-value page.
                callback();
                return;
            }
            // The same pattern as the last-value branch, but with the fault behaviour and page.
            if (Convert.ToBoolean(hotItemsCol["OutputHeldAtFault"].UserValue) == true)
            {
                // Any stored value other than OutputHeldAtLastValue later makes the enable-OOS
                // page choose the fault page.
                Controller.SetObject("OutputBehaviour", (int)OutputBehaviourMethod.OutputHeldAtFault);

                // Controller Has TBAUTO feature
                if (Controller.Device.IsFeatureEnabled("IsMVTBAUTO"))
                {
                    // The TBAUTO path again goes through the OOS step first.
                    Wizard.AddMethodPage("EnableOOSPage");
                    callback();
                    return;
                }

                // Show the Next Page
                Wizard.AddMethodPage("HeldAtFaultValuePage");
                // Without IsMVTBAUTO, the flow goes straight to the held-at-fault page.
                callback();
                return;
            }
            // Reached when all three UserValues convert to false, and ends the method.
            Wizard.AddMethodPage("MethodCompletePage");
            callback();
        }

        /// <summary>
        /// Hide and Show Controls
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        void HideOrShowControl(string name, bool status)
        {
            // The named control (a stack layout) is shown or hidden.
            IControl control = Controller.GetControl(name);
            // Missing controls are skipped silently. Unlike the loop-test version, any IControl is
            // toggled, not just text blocks.
            if (control != null)
            {
                IControl stackLayout = control;
                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }
            }
        }

        /// <summary>
        /// Set a 2 Sec Delay before Complete Method
        /// </summary>
        void MVSetDelay2Secs(LoadNextCallback callback)
        {
            // Blocks only the thread-pool thread for two seconds, after which the method
            // continues.
            Thread.Sleep(2000);
            if (Controller == null || Wizard == null)
            {
                _Log.Error("SelectOutputBehaviour :: MVSetDelay3Secs : Controller or Wizard is Null", LogType.Application);
                return;
            }

            // The in-progress page follows the two-second delay through the callback passed in
            // from OnNext.
            Wizard.AddMethodPage("MeterVerificationInProgress");
            callback();
        }
    }

    /// <summary>
    /// 
    /// </summary>
    public class MeterVerificationEnableOOS : MethodPage
    {
        /// <summary>
        /// 
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        public MeterVerificationEnableOOS(ILogger logger)
            : base(logger)
        {
            // A separate copy of the logger is kept so that it can be handed to
            // ChangeBlockModeStatus.
            _Logger = logger;
        }

        /// <summary>
        /// Set the Device to OOS
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // Without a controller or device, no mode change is tried.
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            // Only Cancel is offered while the mode change is pending.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            // The target and actual parameter names passed below tell ChangeBlockModeStatus which
            // block parameters to use.
            ChangeBlockModeStatus changeOOSMode = new ChangeBlockModeStatus(Controller,_Logger);
            if (changeOOSMode != null)
            {
                // False means the mode change failed, and the flow goes to the NotAbleToSetOOS
                // page.
                changeOOSMode.ChangeToOOSMode(delegate(bool resultCallback)
                {
                    if (resultCallback)
                    {
                        // Records out-of-service as the current mode under "modeVal" for the pages
                        // that follow.
                        Controller.SetObject("modeVal", (int)ModeValue.Out_of_Service_Mode);

                        // Reads back the behaviour stored by SelectOutputBehaviour.OnNext as an
                        // int.
                        object outputBehaviourObj = Controller.GetObject("OutputBehaviour");

                        short mvMethodval;
                        // Text that does not parse as a short is logged, and no page is queued.
                        if (!short.TryParse(outputBehaviourObj.ToString(), out mvMethodval))
                        {
                            _Log.Error("MeterVerificationEnableOOS :: OnNext : Failed to convert the object", LogType.Application);
                            return;
                        }

                        // Only OutputHeldAtLastValue picks the last-value page. Every other parsed
                        // value picks the fault page.
                        if(mvMethodval == (short)OutputBehaviourMethod.OutputHeldAtLastValue)
                        {
                            // Show the Next Page
                            Wizard.AddMethodPage("HeldAtLastValuePage");
                        }
                        else
                        {
                            // Show the Next Page
                            Wizard.AddMethodPage("HeldAtFaultValuePage");
                        }
                        // Called in both branches, once the held page has been queued.
                        callback();
                    }
                    else
                    {
                        _Log.Error("MeterVerificationEnableOOS :: OnNext :  Failed to write Measurement TB target value", LogType.Application);

                        // On failure, the NotAbleToSetOOS page comes next, and the stored
                        // behaviour is left unused.
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                        return;
                    }

                }, DeviceBlockConfigParam.MVTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.MVTBActualParam.GetEnumDescription().ToString());
            }
        }
    }

}
