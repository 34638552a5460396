/*
 * Drives a wizard page that puts a device's resource block and its transducer blocks into
 * out-of-service mode, one block after another. Enter reads eight actual block modes, and
 * CheckModeStatus decides whether every one already equals DTM5700FFConstants.ModeOOS; the answer
 * is kept in IsAllOOSMode and picks which text controls are shown. OnNext then either adds
 * MethodCancelledPage at once or starts a chain of eight asynchronous steps: resource block,
 * measurement, device, totalizer inventory, MV, CM, API and APM. After each successful mode change
 * the step reads MASS_FLOW_RATE and starts the next step from that read's callback. The callback
 * given to OnNext is kept in _CallBack and invoked when the chain ends, either at the first failed
 * step after AbortMessagePage is added or at the last step after MethodCompletePage is added.
 */
using System;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Delegates;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using Logger = SOLRELIO.Util.ILogger;


namespace SOLRELIO.DTM5700FFBL
{
    class PutAllOutOfServiceMode : MethodPage
    {
        #region[private fields]
        /// <summary>
        /// Set only by the read callback in Enter, and true only when all eight mode values were
        /// present, parsed and equalled ModeOOS. It starts false, so OnNext runs the block changes
        /// whenever that callback has not set it true.
        /// </summary>
        bool IsAllOOSMode = false;
        /// <summary>
        /// Stored by OnNext before anything else uses it. It is invoked at once in the already-OOS
        /// case, or by whichever step ends the chain, on abort or on completion. The step methods
        /// rely on OnNext having set it.
        /// </summary>
        LoadNextCallback _CallBack;//Method Page Callback
        /// <summary>
        /// Created by the resource block step and reused by the measurement, device and totalizer
        /// inventory steps, which only act when it is non-null. The MV, CM, API and APM steps each
        /// replace it with a new instance before their own change.
        /// </summary>
        ChangeBlockModeStatus changeBlockModeStatus;
        #endregion [private fields]
        #region[Constructor]

        /// <summary>
        /// Only forwards the logger to the MethodPage base. The page's own state is filled in later
        /// by Enter and OnNext.
        /// </summary>
        public PutAllOutOfServiceMode(Logger logger)
            : base(logger)
        {
        }
        #endregion [Constructor]

        /// <summary>
        /// Sets the action button's first states, then asks the device for the actual mode of eight
        /// blocks. The visible text and IsAllOOSMode are only set once the answer arrives in the
        /// read callback.
        /// </summary>
        public override void Enter()
        {
            // The MethodPage entry runs before any check, so it happens even when the controller
            // or device is missing and this method returns early.
            base.Enter();
            // With no controller or device, the page logs to file only and returns. IsAllOOSMode
            // stays false and the button states are left untouched.
            if (this.Controller == null || this.Controller.Device == null)
            {
                _Log.Error("ReturnAllToServiceMode :: OnEnter() : Controller not found, Controller is null", LogType.FileOnly);
                return;
            }
            // Both button calls run before the read is sent; the read callback later sets the
            // button to Next, whichever case it finds.
            base.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            base.Wizard.SetActionButtonState(MethodPageButtonState.NextAsFinish);
            // These eight actual-mode parameter names are the same eight that the callback checks
            // by name. Adding or removing a block means changing both lists.
            string[] item = { "rb_mode_blk_actual",
                "measurement_tb_mode_blk_actual",
                "device_tb_block_actual",
                "tot_inv_TB_blk_actual",
                "MV_TB_blk_actual",
                "PM_transducer_blk_actual",
                "CM_transducer_blk_actual",
                "APM_transducer_block_actual"};
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.AddItems(item);
            // The read is sent with high priority, and its result is handled only in the lambda,
            // not in the rest of Enter.
            this.Controller.Device.ReadAsync(new OperationContext() { Priority = Priorities.High }, itemsToRead,
            (ReadResponse readResponse) =>
            {
                // If the controller or wizard is gone by the time the answer arrives, nothing is
                // shown and the button keeps the state set above.
                if (Controller == null || Wizard == null)
                    return;
                // If the response is missing, or any of the eight mode items is absent or has no
                // value, the failure is logged and the page is shown as if not every block is in
                // the target mode, so the button is enabled and Next runs the block changes.
                bool readFailed = readResponse == null || readResponse.ResultCollection == null || 
                    !readResponse.ResultCollection.Contains("rb_mode_blk_actual") ||
                    !readResponse.ResultCollection.Contains("measurement_tb_mode_blk_actual") ||
                    !readResponse.ResultCollection.Contains("device_tb_block_actual") ||
                    !readResponse.ResultCollection.Contains("tot_inv_TB_blk_actual") ||
                    !readResponse.ResultCollection.Contains("MV_TB_blk_actual") ||
                    !readResponse.ResultCollection.Contains("PM_transducer_blk_actual") ||
                    !readResponse.ResultCollection.Contains("CM_transducer_blk_actual") ||
                    !readResponse.ResultCollection.Contains("APM_transducer_block_actual") ||
                    readResponse.ResultCollection["rb_mode_blk_actual"].Value == null ||
                    readResponse.ResultCollection["measurement_tb_mode_blk_actual"].Value == null ||
                    readResponse.ResultCollection["device_tb_block_actual"].Value == null ||
                    readResponse.ResultCollection["tot_inv_TB_blk_actual"].Value == null ||
                    readResponse.ResultCollection["MV_TB_blk_actual"].Value == null ||
                    readResponse.ResultCollection["PM_transducer_blk_actual"].Value == null ||
                    readResponse.ResultCollection["CM_transducer_blk_actual"].Value == null ||
                    readResponse.ResultCollection["APM_transducer_block_actual"].Value == null;
                if (readFailed)
                {
                    _Log.Error("ReturnAllToServiceMode :: OnEnter() : Failed to read block mode status", LogType.FileOnly);
                }
                // Short-circuiting keeps CheckModeStatus away from a null or incomplete
                // collection. Example: eight values that all parse to ModeOOS give true; one value
                // with any other integer or with non-numeric text gives false.
                bool modestatus = !readFailed && CheckModeStatus(readResponse.ResultCollection);
                if (!modestatus)
                {
                    // Not every block is in OOS: the warning text is shown, and Next will run the
                    // change chain.
                    IsAllOOSMode = false;                 
                    HideOrShowControls("PleaseWait", false);
                    HideOrShowControls("WarningPagetxt", true);
                    HideOrShowControls("AlreadyInService", false);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                }
                else
                {
                    // Every block is already in OOS: the AlreadyInService text is shown instead,
                    // and Next will only add MethodCancelledPage.
                    IsAllOOSMode = true;
                    HideOrShowControls("PleaseWait", false);
                    HideOrShowControls("WarningPagetxt", false);
                    HideOrShowControls("AlreadyInService", true); 
                    // Both branches enable Next, so the user can always go on once the read answer
                    // has been handled.
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                }
            });
        }

        /// <summary>
        /// Handles the Next press. It either ends at once for the already-OOS case, or disables the
        /// button and starts the chain whose steps later call the stored callback.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // On a missing controller, device or wizard, it returns without storing or calling the
            // callback, so the wizard is not advanced from here.
            if (this.Controller == null || this.Controller.Device == null || Wizard == null)
            {
                _Log.Error("ReturnAllToServiceMode :: OnNext() : Controller not found, Controller is null", LogType.FileOnly);
                return;
            }
            // Stored before either branch because the chain's step callbacks call _CallBack after
            // OnNext has returned.
            _CallBack = callback;
            if (IsAllOOSMode)
            {
                // The cancelled page is added before _CallBack is invoked, so it is already in
                // place when the wizard continues.
                Wizard.AddMethodPage("MethodCancelledPage");
                _CallBack();
            }
            else
            {
                // The button stays disabled while the steps run. The abort path sets it back to
                // Next, and the final step sets it to BackDisabled.
                Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                // Only the first step is called here; each later step is started from the previous
                // step's callbacks.
                ChangeRBModeStatusToOOS();
            }
        }
        /// <summary>
        /// Returns true only if every entry parses as an int equal to DTM5700FFConstants.ModeOOS.
        /// It stops at the first entry that differs or fails to parse, and an empty collection
        /// gives true. It walks the whole collection it is given, not only the eight names Enter
        /// checks.
        /// </summary>
        public bool CheckModeStatus(ItemValueResultCollection resultCollection)
        {
            foreach (ItemValue itemvalue in resultCollection)
            {
                int mode;

                // Each Value must be non-null here, because ToString is called on it; Enter checks
                // its eight items for null before calling this. The value is parsed from its text,
                // so text such as "2.0" or any non-numeric text fails the parse.
                bool flag = int.TryParse(itemvalue.Value.ToString(), out mode);
                if (flag != false)
                {
                    // Example: if the first seven values equal ModeOOS and the eighth is any other
                    // integer, the loop continues seven times and then returns false.
                    if (mode == DTM5700FFConstants.ModeOOS)
                        continue;
                    else
                        return false;
                }
                else
                {
                    // A parse failure is logged to file and counted as not in OOS, instead of
                    // being thrown.
                    _Log.Error(string.Format("ReturnAllToServiceMode::CheckModeStatus:Failed to convert {0} to int", itemvalue.Value.ToString()), LogType.FileOnly);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Hiding or Showing the control
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private void HideOrShowControls(string name, bool status)
        {
            // A missing controller, an unknown name or a control that is not a StaticTextBlock all
            // leave the page unchanged, without logging. Only StaticTextBlock visibility is ever
            // changed here.
            if (this.Controller == null)
                return;
            IControl control = this.Controller.GetControl(name);
            if (control == null)
                return;
            StaticTextBlock text = control as StaticTextBlock;
            if (text != null)
                text.Visible = status;
            return;
        }
        /// <summary>
        /// Change RB Block Mode To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeRBModeStatusToOOS()
        {
            // Clears the texts Enter may have shown before this first step shows its own waiting
            // message.
            HideOrShowControls("PleaseWait", false);
            HideOrShowControls("AlreadyInService", false);
            HideOrShowControls("WarningPagetxt", false);

            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", true);

            // The instance made here stays in the field and is reused by the measurement, device
            // and totalizer inventory steps that follow.
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            if (changeBlockModeStatus != null)
            {
                // Requests OOS for the resource block, using the target and actual parameter names
                // taken from the two enum descriptions passed last. The lambda treats a false
                // result as failure.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                   {
                       if (Controller == null ||  Wizard == null)
                           return;
                       // On failure, the abort page is added, Next is enabled again and the chain
                       // ends through _CallBack, so no later block is changed.
                       if (!resultCallback)
                       {
                           Wizard.AddMethodPage("AbortMessagePage");
                           Wizard.SetActionButtonState(MethodPageButtonState.Next);
                           _CallBack();
                           return;
                       }
                       else
                       {
                           // On success, this block's waiting text is swapped for its completed
                           // text before the follow-up reads.
                           HideOrShowControls("RBBlockCompletedMessage", true);
                           HideOrShowControls("RBBlockWaitingMessage", false);

                           ItemCollection itemsToRead = new ItemCollection();
                           itemsToRead.Add(new Item("MASS_FLOW_RATE"));
                           if (Controller == null || Wizard == null)
                               return;
                           // MASS_FLOW_RATE is read twice before the next step. Neither response
                           // is checked, so the next step starts whenever the second read answers,
                           // whatever it holds.
                           Controller.ReadAsync(new OperationContext(), itemsToRead, (readResponse) =>
                           {
                               if (Controller == null || Wizard == null)
                                   return;
                               ItemCollection tempItemsToRead = new ItemCollection();
                               tempItemsToRead.Add(new Item("MASS_FLOW_RATE"));
                               // This second read sends the same itemsToRead collection as the
                               // first.
                               Controller.ReadAsync(new OperationContext(), itemsToRead, (ReadParametrResponse) =>
                               {
                                   if (Controller == null || Wizard == null)
                                       return;

                                   //Change Measurement Transducer Block Mode Status To OOS
                                   ChangeMeasurementBlockModeStatusToOOS();
                               });
                           });
                       }
                   }, DeviceBlockConfigParam.ResourceBlockTargetParam.GetEnumDescription(), DeviceBlockConfigParam.ResourceBlockActualParam.GetEnumDescription());
            }
        }
        /// <summary>
        /// Change Measurement TB Block Mode To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeMeasurementBlockModeStatusToOOS()
        {
            // Hides the resource block texts and shows this step's waiting text. Each later step
            // hides every earlier block's texts the same way, so only the current block's message
            // is visible.
            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", false);

            HideOrShowControls("MeasurementBlockCompletedMessage", false);
            HideOrShowControls("MeasurementBlockWaitingMessage", true);
            // Uses the instance left in changeBlockModeStatus by the resource block step, which
            // always runs first in the chain.
            if (changeBlockModeStatus != null)
            {
                // Same contract as the resource block step, but with the measurement transducer
                // block's target and actual parameter names.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        // As in every step, a failure adds AbortMessagePage, sets Next and invokes
                        // _CallBack, and none of the later methods are called.
                        Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        _CallBack();
                        return;
                    }
                    HideOrShowControls("RBBlockCompletedMessage", false);
                    HideOrShowControls("RBBlockWaitingMessage", false);

                    // The measurement block's completed text replaces its waiting text only after
                    // the change has succeeded.
                    HideOrShowControls("MeasurementBlockCompletedMessage", true);
                    HideOrShowControls("MeasurementBlockWaitingMessage", false);

                    ItemCollection itemsToRead = new ItemCollection();
                    itemsToRead.Add(new Item("MASS_FLOW_RATE"));
                    if (Controller == null || Wizard == null)
                        return;
                    // One MASS_FLOW_RATE read separates this step from the device step. Its
                    // response is not inspected; only its arrival starts the next step.
                    Controller.ReadAsync(new OperationContext(), itemsToRead, (readResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                            return;
                        //Change Device TB Block Mode Status To OOS
                        ChangeDeviceTBBlockModeStatusToOOS();
                    });
                }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription(), DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription());
            }
        }
        /// <summary>
        /// Change Device TB Block Mode Status To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeDeviceTBBlockModeStatusToOOS()
        {
            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", false);

            HideOrShowControls("MeasurementBlockCompletedMessage", false);
            HideOrShowControls("MeasurementBlockWaitingMessage", false);

            // The waiting text is shown before ChangeToOOSMode is called, so it stays visible
            // until that call's callback runs.
            HideOrShowControls("DeviceTBBlockWaitingMessage", true);
            HideOrShowControls("DeviceTBBlockCompletedMessage", false);

            if (changeBlockModeStatus != null)
            {
                // Uses the shared instance with the device transducer block's target and actual
                // parameter names.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        _CallBack();
                        return;
                    }
                    HideOrShowControls("RBBlockCompletedMessage", false);
                    HideOrShowControls("RBBlockWaitingMessage", false);

                    HideOrShowControls("MeasurementBlockCompletedMessage", false);
                    HideOrShowControls("MeasurementBlockWaitingMessage", false);

                    HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                    // The completed text is shown for the device block once its change has
                    // succeeded.
                    HideOrShowControls("DeviceTBBlockCompletedMessage", true);

                    ItemCollection itemsToRead = new ItemCollection();
                    itemsToRead.Add(new Item("MASS_FLOW_RATE"));
                    // This step reads FD_SIMULATE together with MASS_FLOW_RATE. As in the other
                    // steps, the next step starts from the read callback without looking at the
                    // result.
                    itemsToRead.Add(new Item("FD_SIMULATE"));
                    if (Controller == null || Wizard == null)
                        return;
                    Controller.ReadAsync(new OperationContext(), itemsToRead, (readResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                            return;
                        //Change Totalizer Inventory TB Block Mode Status To OOS
                        ChangeTotalInventoryTBBlockModeStatusToOOS();
                    });
                }, DeviceBlockConfigParam.DeviceTBTargetParam.GetEnumDescription(), DeviceBlockConfigParam.DeviceTBActualParam.GetEnumDescription());
            }
        }
        /// <summary>
        /// Change Total Inventory TB Block Mode Status To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeTotalInventoryTBBlockModeStatusToOOS()
        {
            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", false);

            HideOrShowControls("MeasurementBlockCompletedMessage", false);
            HideOrShowControls("MeasurementBlockWaitingMessage", false);

            HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            HideOrShowControls("DeviceTBBlockCompletedMessage", false);

            // The totalizer inventory block's waiting text is now the only step message visible.
            HideOrShowControls("TotalizerInventoryBlockWaitingMessage", true);
            HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
            if (changeBlockModeStatus != null)
            {
                // This is the last step that reuses the instance created by the resource block
                // step, here with the totalizer inventory block's parameter names.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        _CallBack();
                        return;
                    }
                    HideOrShowControls("RBBlockCompletedMessage", false);
                    HideOrShowControls("RBBlockWaitingMessage", false);

                    HideOrShowControls("MeasurementBlockCompletedMessage", false);
                    HideOrShowControls("MeasurementBlockWaitingMessage", false);

                    HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                    HideOrShowControls("DeviceTBBlockCompletedMessage", false);

                    HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                    HideOrShowControls("TotalizerInventoryBlockCompletedMessage", true);

                    ItemCollection itemsToRead = new ItemCollection();
                    itemsToRead.Add(new Item("MASS_FLOW_RATE"));
                    if (Controller == null || Wizard == null)
                        return;
                    // The response is not checked; the MV step starts whenever this read answers.
                    Controller.ReadAsync(new OperationContext(), itemsToRead, (readResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                            return;
                        //Change MV TB Block Mode Status To OOS
                        ChangeMVTBBlockModeStatusToOOS();
                    });
                }, DeviceBlockConfigParam.TotalizerInventoryTBTargetParam.GetEnumDescription(), DeviceBlockConfigParam.TotalizerInventoryTBActualParam.GetEnumDescription());
            }
        }
        /// <summary>
        /// Change MV TB Block Mode Status To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeMVTBBlockModeStatusToOOS()
        {
            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", false);

            HideOrShowControls("MeasurementBlockCompletedMessage", false);
            HideOrShowControls("MeasurementBlockWaitingMessage", false);

            HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            HideOrShowControls("DeviceTBBlockCompletedMessage", false);

            HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

            // The MV block's waiting text is shown while every earlier block's texts are hidden.
            HideOrShowControls("MVBlockWaitingMessage", true);
            HideOrShowControls("MVBlockCompletedMessage", false);

            // From here on, each step makes a fresh ChangeBlockModeStatus and overwrites the
            // field, so the instance used by the first four steps is replaced.
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            if (changeBlockModeStatus != null)
            {
                // Requests OOS for the MV block with its own target and actual parameter names.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        _CallBack();
                        return;
                    }

                    HideOrShowControls("RBBlockCompletedMessage", false);
                    HideOrShowControls("RBBlockWaitingMessage", false);

                    HideOrShowControls("MeasurementBlockCompletedMessage", false);
                    HideOrShowControls("MeasurementBlockWaitingMessage", false);

                    HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                    HideOrShowControls("DeviceTBBlockCompletedMessage", false);

                    HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                    HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

                    HideOrShowControls("MVBlockWaitingMessage", false);
                    // The MV block's completed text is shown once its change has succeeded.
                    HideOrShowControls("MVBlockCompletedMessage", true);

                    ItemCollection itemsToRead = new ItemCollection();
                    itemsToRead.Add(new Item("MASS_FLOW_RATE"));
                    if (Controller == null || Wizard == null)
                        return;
                    // The CM step starts from this read's callback, whatever the read returned.
                    Controller.ReadAsync(new OperationContext(), itemsToRead, (readResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                            return;
                        //Change CM TB Block Mode Status To OOS
                        ChangeCMTBBlockModeStatusToOOS();
                    });
                }, DeviceBlockConfigParam.MVTBTargetParam.GetEnumDescription(), DeviceBlockConfigParam.MVTBActualParam.GetEnumDescription());
            }
        }
        /// <summary>
        /// Change CM TB Block Mode Status To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeCMTBBlockModeStatusToOOS()
        {
            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", false);

            HideOrShowControls("MeasurementBlockCompletedMessage", false);
            HideOrShowControls("MeasurementBlockWaitingMessage", false);

            HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            HideOrShowControls("DeviceTBBlockCompletedMessage", false);

            HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

            HideOrShowControls("MVBlockWaitingMessage", false);
            HideOrShowControls("MVBlockCompletedMessage", false);

            // The CM block's waiting text is shown, and every earlier block's message is hidden.
            HideOrShowControls("CMBlockWaitingMessage", true);
            HideOrShowControls("CMBlockCompletedMessage", false);

            // Another new instance replaces the one from the MV step.
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            if (changeBlockModeStatus != null)
            {
                // Requests OOS for the CM block with the CM target and actual parameter names.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        _CallBack();
                        return;
                    }
                    HideOrShowControls("RBBlockCompletedMessage", false);
                    HideOrShowControls("RBBlockWaitingMessage", false);

                    HideOrShowControls("MeasurementBlockCompletedMessage", false);
                    HideOrShowControls("MeasurementBlockWaitingMessage", false);

                    HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                    HideOrShowControls("DeviceTBBlockCompletedMessage", false);

                    HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                    HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

                    HideOrShowControls("MVBlockWaitingMessage", false);
                    HideOrShowControls("MVBlockCompletedMessage", false);

                    HideOrShowControls("CMBlockWaitingMessage", false);
                    HideOrShowControls("CMBlockCompletedMessage", true);

                    ItemCollection itemsToRead = new ItemCollection();
                    itemsToRead.Add(new Item("MASS_FLOW_RATE"));
                    if (Controller == null || Wizard == null)
                        return;
                    // The read only orders the steps; the API step starts when it answers.
                    Controller.ReadAsync(new OperationContext(), itemsToRead, (readResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                            return;
                        //Change API TB Block Mode Status To OOS
                        ChangeAPITBBlockModeStatusToOOS();
                    });
                }, DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription(), DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription());
            }
        }
        /// <summary>
        /// Change API TB Block Mode Status To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeAPITBBlockModeStatusToOOS()
        {
            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", false);

            HideOrShowControls("MeasurementBlockCompletedMessage", false);
            HideOrShowControls("MeasurementBlockWaitingMessage", false);

            HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            HideOrShowControls("DeviceTBBlockCompletedMessage", false);

            HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

            HideOrShowControls("MVBlockWaitingMessage", false);
            HideOrShowControls("MVBlockCompletedMessage", false);

            HideOrShowControls("CMBlockWaitingMessage", false);
            HideOrShowControls("CMBlockCompletedMessage", false);

            // The API block's waiting text is shown while the mode change below runs.
            HideOrShowControls("APIBlockWaitingMessage", true);
            HideOrShowControls("APIBlockCompletedMessage", false);

            changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            if (changeBlockModeStatus != null)
            {
                // The API step passes the PMTB target and actual parameter names to
                // ChangeToOOSMode.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        _CallBack();
                        return;
                    }
                    HideOrShowControls("RBBlockCompletedMessage", false);
                    HideOrShowControls("RBBlockWaitingMessage", false);

                    HideOrShowControls("MeasurementBlockCompletedMessage", false);
                    HideOrShowControls("MeasurementBlockWaitingMessage", false);

                    HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                    HideOrShowControls("DeviceTBBlockCompletedMessage", false);

                    HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                    HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

                    HideOrShowControls("MVBlockWaitingMessage", false);
                    HideOrShowControls("MVBlockCompletedMessage", false);

                    HideOrShowControls("CMBlockWaitingMessage", false);
                    HideOrShowControls("CMBlockCompletedMessage", false);

                    HideOrShowControls("APIBlockWaitingMessage", false);
                    HideOrShowControls("APIBlockCompletedMessage", true);

                    ItemCollection itemsToRead = new ItemCollection();
                    itemsToRead.Add(new Item("MASS_FLOW_RATE"));
                    if (Controller == null || Wizard == null)
                        return;
                    // The APM step starts from this read's callback.
                    Controller.ReadAsync(new OperationContext(), itemsToRead, (readResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                            return;
                        //Change APM TB Block Mode Status To OOS
                        ChangeAPMTBBlockModeStatusToOOS();
                    });
                }, DeviceBlockConfigParam.PMTBTargetParam.GetEnumDescription(), DeviceBlockConfigParam.PMTBActualParam.GetEnumDescription());
            }
        }
        /// <summary>
        /// Change APM TB Block Mode Status To OOS
        /// </summary>
        /// <returns></returns>
        private void ChangeAPMTBBlockModeStatusToOOS()
        {
            HideOrShowControls("RBBlockCompletedMessage", false);
            HideOrShowControls("RBBlockWaitingMessage", false);

            HideOrShowControls("MeasurementBlockCompletedMessage", false);
            HideOrShowControls("MeasurementBlockWaitingMessage", false);

            HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            HideOrShowControls("DeviceTBBlockCompletedMessage", false);

            HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

            HideOrShowControls("MVBlockWaitingMessage", false);
            HideOrShowControls("MVBlockCompletedMessage", false);

            HideOrShowControls("CMBlockWaitingMessage", false);
            HideOrShowControls("CMBlockCompletedMessage", false);

            HideOrShowControls("APIBlockWaitingMessage", false);
            HideOrShowControls("APIBlockCompletedMessage", false);

            // The last block's waiting text is shown, and every earlier block's message is hidden.
            HideOrShowControls("APMBlockWaitingMessage", true);
            HideOrShowControls("APMBlockCompletedMessage", false);

            changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
            if (changeBlockModeStatus != null)
            {
                // Requests OOS for the APM block with the APMTB target and actual parameter names.
                changeBlockModeStatus.ChangeToOOSMode((resultCallback) =>
                {
                    if (Controller == null || Wizard == null)
                        return;
                    if (!resultCallback)
                    {
                        Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        _CallBack();
                        return;
                    }
                    HideOrShowControls("RBBlockCompletedMessage", false);
                    HideOrShowControls("RBBlockWaitingMessage", false);

                    HideOrShowControls("MeasurementBlockCompletedMessage", false);
                    HideOrShowControls("MeasurementBlockWaitingMessage", false);

                    HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                    HideOrShowControls("DeviceTBBlockCompletedMessage", false);

                    HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                    HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);

                    HideOrShowControls("MVBlockWaitingMessage", false);
                    HideOrShowControls("MVBlockCompletedMessage", false);

                    HideOrShowControls("CMBlockWaitingMessage", false);
                    HideOrShowControls("CMBlockCompletedMessage", false);

                    HideOrShowControls("APIBlockWaitingMessage", false);
                    HideOrShowControls("APIBlockCompletedMessage", false);

                    HideOrShowControls("APMBlockWaitingMessage", false);
                    HideOrShowControls("APMBlockCompletedMessage", true);

                    // The final step ends the chain with the complete page instead of another
                    // read.
                    Wizard.AddMethodPage("MethodCompletePage");
                    // The button is set to BackDisabled after every block has reported success.
                    Wizard.SetActionButtonState(MethodPageButtonState.BackDisabled);
                    // _CallBack is invoked only here or on an abort. A chain that stops at one of
                    // the Controller or Wizard null checks never calls it.
                    _CallBack();
                }, DeviceBlockConfigParam.APMTBTargetParam.GetEnumDescription(), DeviceBlockConfigParam.APMTBActualParam.GetEnumDescription());
            }
        }
    }
}
