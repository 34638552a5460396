/*
 * Runs the wizard page for FLW_RATE_SW_SOURCE, FLW_RATE_SW_SETPOINT and FLW_RATE_SW_HYS. Entering
 * reads nothing and simply offers Finish. On Next it aborts if the controller reports invalid hot
 * items. Otherwise it writes all three user values in one online request. After a successful write
 * it completes straight away when no "blockmodeVal" object is stored. If one is stored, it swaps
 * the visible layouts and calls ChangeBlockModeStatus.ChangeToAutoServiceMode with the
 * descriptions of DeviceTBTargetParam and DeviceTBActualParam. The bool that call reports picks
 * MethodCompletePage or NotAbleToSetAutoPage.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// MethodPage class for Channel C Discrete Flow Switch method
    /// </summary>
    public class ChannelCDiscreteFlowSwitch : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the ChannelCDiscreteFlowSwitch class
        /// </summary>
        public ChannelCDiscreteFlowSwitch(ILogger logger) : base(logger)
        {
            // The logger is kept so OnNext can hand it to ChangeBlockModeStatus. Logging in this
            // class itself goes through the inherited _Log.
            _Logger = logger;
        }

        /// <summary>
        /// Enter call back event handling
        /// </summary>
        public override void Enter()
        {
            // Base entry handling runs first. This page reads no device values, so Finish is
            // offered straight away when a controller is present.
            base.Enter();
            if (Controller != null)
            {
                Wizard.SetActionButtonState(MethodPageButtonState.Finish);                
            }
        }

        /// <summary>
        /// Logger passed to the ChangeBlockModeStatus helper built in OnNext.
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// OnNext call back event handling
        /// </summary>
        /// <param name="callback">Load next callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Captured before the write, so the callback's block-mode decision uses the value
            // stored when Next was pressed. A null value means no block-mode request is made.
            var BlockModeVal = Controller.GetObject("blockmodeVal");
            // The helper is built here but used only on the block-mode path inside the write
            // callback.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
           
            //Added to ensure that no invalid HotItems Exist
            bool isInvalidHotItemsExist = Controller.IsInValidHotItemsExist();
            // Invalid hot items stop Next before any write: queued pages are cleared and AbortPage
            // is added.
            if (isInvalidHotItemsExist)
            {
                //remove all the old Pages
                Wizard.RemoveAllPages();
                Wizard.AddMethodPage("AbortPage");
                callback();
                return;
            }

            DataItem sourceItem = Controller.GetItem("FLW_RATE_SW_SOURCE");
            // Each of the three items must have a user value. The first missing one is logged, and
            // Next returns without writing or invoking callback.
            if (sourceItem == null || sourceItem.UserValue == null)
            {
                _Log.Error("ChannelCDiscreteFlowSwitch :: OnNext : sourceItem or sourceItem.UserValue is Null.");
                return;
            }

            DataItem setpointItem = Controller.GetItem("FLW_RATE_SW_SETPOINT");
            if (setpointItem == null || setpointItem.UserValue == null)
            {
                _Log.Error("ChannelCDiscreteFlowSwitch :: OnNext : setPointItem or setPointItem.UserValue is Null.");
                return;
            }
            DataItem hysterisisItem = Controller.GetItem("FLW_RATE_SW_HYS");
            if (hysterisisItem == null || hysterisisItem.UserValue == null)
            {
                _Log.Error("ChannelCDiscreteFlowSwitch :: OnNext : hysterisisItem or hysterisisItem.UserValue is Null.");
                return;
            }

            // Widgets and buttons are disabled before the write so the values cannot change or be
            // resubmitted while it is pending.
            Wizard.IsWidgetEnabled = false;
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ItemValueCollection valueToWrite = new ItemValueCollection();
            valueToWrite.Add(new ItemValue("FLW_RATE_SW_SOURCE", sourceItem.UserValue));
            valueToWrite.Add(new ItemValue("FLW_RATE_SW_SETPOINT", setpointItem.UserValue));
            valueToWrite.Add(new ItemValue("FLW_RATE_SW_HYS", hysterisisItem.UserValue));
            // All three values go in one online write carrying the session ID. Every decision
            // about the next page happens in the completion lambda.
            Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, SessionID = Controller.SessionID, Priority = Priorities.Normal },
                                valueToWrite, (WriteResponse writeResponse) =>
                                {
                                    if (Controller == null || Wizard == null)
                                    {
                                        return;
                                    }
                                    if (writeResponse == null || writeResponse.ResultCollection == null)
                                    {
                                        _Log.Error("ChannelCDiscreteFlowSwitch :: Enter : writeResponse or  writeResponse.ResultCollection is Null.");
                                        return;
                                    }

                                    // A failed write clears all queued pages before adding
                                    // AbortPage, so no earlier-queued step follows the abort.
                                    if (StatusCode.IsError(writeResponse.Status))
                                    {
                                        _Log.Error(string.Format("ChannelCDiscreteFlowSwitch :: Enter : Write is Failed, Response code : {0}", writeResponse.Status.Code));
                                        Wizard.RemoveAllPages();
                                        Wizard.AddMethodPage("AbortPage");
                                        callback();
                                        return;
                                    }
                                    else
                                    {
                                        // With no "blockmodeVal" object the method finishes
                                        // directly, with no block-mode request.
                                        if (BlockModeVal == null)
                                        {
                                            Wizard.AddMethodPage("MethodCompletePage");
                                            callback();
                                        }
                                        else
                                        {
                                            if (changeBlockModeStatus != null)
                                            {                                              
                                                // Layout1 is hidden and Layout4 shown while the
                                                // block-mode request runs.
                                                HideOrShowControl("Layout1", false);
                                                HideOrShowControl("Layout4", true);

                                                // ChangeToAutoServiceMode reports through this
                                                // delegate. On this path callback is invoked from
                                                // the delegate, not from the write lambda, so the
                                                // wizard waits until the block-mode result arrives.
                                                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                                                {
                                                    if (Controller == null || Wizard == null)
                                                    {
                                                        return;
                                                    }
                                                    // Queued pages are cleared before the outcome page
                                                    // is added, so the outcome page follows with nothing
                                                    // queued ahead of it.
                                                    Wizard.RemoveAllPages();
                                                    if (Wizard == null)
                                                    {
                                                        return;
                                                    }
                                                    if (resultCallback)
                                                    {
                                                        Wizard.AddMethodPage("MethodCompletePage");
                                                        callback();
                                                    }
                                                    else
                                                    {
                                                        Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                                        callback();
                                                    }
                                                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());   
                                            }
                                        }
                                    }                                
            });
        }

        /// <summary>
        /// This Method is used to hide or show a control
        /// </summary>
        /// <param name="name">Name of the control</param>
        /// <param name="status">Status of the Visible property</param>
        private void HideOrShowControl(string name, bool status)
        {
            // The control is looked up by name through the controller. An unknown name leaves
            // everything unchanged.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl layout = control;
                if (layout != null)
                {
                    layout.Visible = status;
                }
            }
        }

        /// <summary>
        /// OnBack call back event handling
        /// </summary>
        public override void OnBack()
        {
            // Only the base back handling runs. This page changes no button state when going back.
            base.OnBack();
        }
    }
}
