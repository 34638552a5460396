/*
 * Checks whether eight device blocks report the auto mode and, if any do not, switches them to
 * auto one after another. Enter reads the eight actual-mode items asynchronously, passes the
 * response to CheckModeStatus, stores the outcome in IsAllAutoMode and shows either the warning
 * text or the already-in-service text. OnNext stores the wizard callback in _CallBack and either
 * queues the cancelled page at once or starts a chain of eight steps, each started from the
 * completion delegate of the one before. Each step swaps a waiting and a completed text through
 * HideOrShowControls, and each path that ends the chain queues one page and then calls _CallBack.
 */
using System;

using SOLRELIO;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Data;

using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.Device;

using SOLRELIO.FoundationFieldbus;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Carries state from Enter to OnNext and through the chain: the mode check result, the wizard
    /// callback and the ChangeBlockModeStatus helper that several steps share.
    /// </summary>
    internal class ReturnAllToServiceMode : MethodPage
    {
        /// <summary>
        /// Stays false until the read started in Enter returns all eight values and CheckModeStatus
        /// finds them all auto. OnNext reads it to choose between the cancelled page and the change
        /// chain, so a Next pressed before that read completes, or after the read ends at a guard,
        /// takes the change chain.
        /// </summary>
        bool IsAllAutoMode = false;
        /// <summary>
        /// Set only in OnNext and invoked once, at whichever end the chain reaches: the cancelled,
        /// abort or complete page. The steps call it without a null check, so the chain must only
        /// be started from OnNext.
        /// </summary>
        private SOLRELIO.UI.LoadNextCallback _CallBack;
        /// <summary>
        /// Created in the RB step and reused by the measurement, device TB and totalizer inventory
        /// steps. The MV, CM, API and APM steps each replace it with a new instance before calling
        /// it, so the first four steps depend on the RB step having run first.
        /// </summary>
        private ChangeBlockModeStatus changeBlockModeStatus;


      
        /// <summary>
        /// Only passes the logger to MethodPage; all the page's work starts in Enter and OnNext.
        /// </summary>
        public ReturnAllToServiceMode(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {

        }

        public override void Enter()
        {
            // The base Enter runs first, so Controller, Device and Wizard are read only after the
            // base page has done its own entry work.
            base.Enter();
            // Without a controller and a device no read can be issued, so the page logs and
            // returns; no text is toggled and IsAllAutoMode keeps its value.
            if (base.Controller == null || base.Controller.Device == null)
            {
                _Log.Error("ReturnAllToServiceMode :: OnEnter() : Controller not found, Controller is null");            
                return;
            }


            // Sets the Cancel state and then the Next state, both before the device read is
            // issued, so they are in place while the read is pending.
            base.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            base.Wizard.SetActionButtonState(MethodPageButtonState.Next);
           

            // The eight actual-mode parameter names. The response check in the delegate below
            // tests exactly these names, so a name added here must also be added there, or its
            // absence will not stop the check.
            string[] itemsToRead = new string[]{
                                                 "rb_mode_blk_actual",           
                                                  "measurement_tb_mode_blk_actual",
                                                 "device_tb_block_actual",
                                                 "tot_inv_TB_blk_actual",
                                                  "MV_TB_blk_actual",
                                                 "PM_transducer_blk_actual",
                                                 "CM_transducer_blk_actual",
                                                 "APM_transducer_block_actual"
                                               };
            
            ItemCollection items = new ItemCollection();
            items.AddItems(itemsToRead);

            SOLRELIO.Device.IClientDevice device = Controller.Device;
            // The delegate runs when the device answers, after Enter has returned, so Wizard,
            // Controller and the response are checked again inside it before anything is used.
            device.ReadAsync(new OperationContext()
            {
                Priority = Core.Priorities.Normal
            }, items, delegate(Client.ReadResponse readResponse)
            {
                /*******verify if the controller & wizard is not null*******************/
                if (Object.ReferenceEquals(Wizard, null) || Object.ReferenceEquals(Controller, null) || Object.ReferenceEquals(readResponse,null)
                                      || Object.ReferenceEquals(readResponse.ResultCollection, null))
                {
                    // A missing wizard, controller, response or result collection ends the
                    // delegate without a message: no text changes and IsAllAutoMode keeps its
                    // current value.
                    return;
                }

                /*******verify if the response contains desired item & values not null*******************/
                if (!readResponse.ResultCollection.Contains("rb_mode_blk_actual")
                        || !readResponse.ResultCollection.Contains("measurement_tb_mode_blk_actual")
                        || !readResponse.ResultCollection.Contains("device_tb_block_actual")
                        || !readResponse.ResultCollection.Contains("tot_inv_TB_blk_actual")
                        || !readResponse.ResultCollection.Contains("MV_TB_blk_actual")
                        || !readResponse.ResultCollection.Contains("PM_transducer_blk_actual")
                        || !readResponse.ResultCollection.Contains("CM_transducer_blk_actual")
                        || !readResponse.ResultCollection.Contains("APM_transducer_block_actual")
                        || Object.ReferenceEquals(readResponse.ResultCollection["rb_mode_blk_actual"].Value, null)
                        || Object.ReferenceEquals(readResponse.ResultCollection["measurement_tb_mode_blk_actual"].Value, null)
                        || Object.ReferenceEquals(readResponse.ResultCollection["device_tb_block_actual"].Value, null)
                        || Object.ReferenceEquals(readResponse.ResultCollection["tot_inv_TB_blk_actual"].Value, null)
                        || Object.ReferenceEquals(readResponse.ResultCollection["MV_TB_blk_actual"].Value, null)
                        || Object.ReferenceEquals(readResponse.ResultCollection["PM_transducer_blk_actual"].Value, null)
                        || Object.ReferenceEquals(readResponse.ResultCollection["CM_transducer_blk_actual"].Value, null)
                        || Object.ReferenceEquals(readResponse.ResultCollection["APM_transducer_block_actual"].Value, null)

                        )
                {
                    // Any of the eight names absent, or any of their values null, also ends the
                    // delegate without a message. Passing this check means CheckModeStatus can
                    // call ToString on each of the eight values.
                    return;
                }


                // Example: if seven values parse to DTM5700FFConstants.ModeAuto and the totalizer
                // value parses to anything else, this is false and the warning text is shown
                // below.
                bool IsAllModeStatusisAuto = CheckModeStatus(readResponse.ResultCollection);

                ////if any one of the object is not in AUto mode status
                if (!IsAllModeStatusisAuto)
                {
                    // Not-all-auto case: hides the wait text, shows the warning and leaves the
                    // already-in-service text hidden; Next then starts the change chain.
                    IsAllAutoMode = false;
                    this.HideOrShowControls("PleaseWait", false);
                    this.HideOrShowControls("WarningPagetxt", true);
                    this.HideOrShowControls("AlreadyInService", false);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                }
                    ////if all the object are in Auto mode status
                else
                {
                    // All-auto case: shows the already-in-service text instead; Next then goes
                    // straight to the cancelled page and no block mode is written.
                    IsAllAutoMode = true;

                    this.HideOrShowControls("PleaseWait", false);
                    this.HideOrShowControls("WarningPagetxt", false);
                    this.HideOrShowControls("AlreadyInService", true);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                }
            });
            return;
        }


        /// <summary>
        /// Picks the end of the wizard from IsAllAutoMode. When all blocks were auto it queues the
        /// cancelled page and returns through the callback at once; otherwise it starts the
        /// eight-step chain, which calls the callback later from whichever step ends it.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            // If any of the three is missing, the callback is neither stored nor called, so this
            // call gives the wizard no next page.
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("ReturnAllToServiceMode :: OnNext() : Controller not found, Controller is null");   
                return;
            }
            // Stored before ChangeRBModeStatusToAuto runs, because every end of the chain invokes
            // _CallBack from an asynchronous delegate.
            _CallBack = callback;
            // For Auto state machine
            if (IsAllAutoMode)
            {
                // The page is queued before _CallBack is invoked; the abort and complete ends keep
                // the same order.
                this.Wizard.AddMethodPage("MethodCancelledPage");
                this._CallBack();
            }
            else
            {
                // Sets the Cancel state while the chain runs; a failing step later sets Back, and
                // the last step sets Finish.
                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                ChangeRBModeStatusToAuto();
            }
        }

        /// <summary>
        /// Check the collection for specific mode status 
        /// </summary>
        public bool CheckModeStatus(ItemValueResultCollection resultCollection)
        {
            //return false if any one of the object mode status not in Auto mode
            int mode = 0;
            bool tryToConvertModeStatus;
            // Walks every item in the given collection, not only the eight names read in Enter,
            // and stops at the first item that fails. An empty collection returns true.
            foreach (ItemValue readItem in resultCollection)
            {
                // The value is compared through its text: a value whose text is "12" parses, while
                // text such as "12.0" or "Auto" fails TryParse.
                tryToConvertModeStatus = int.TryParse(readItem.Value.ToString(), out mode);
                if (tryToConvertModeStatus)
                {
                    // Any parsed value other than DTM5700FFConstants.ModeAuto returns false at
                    // once; items after it are not checked.
                    if (mode != DTM5700FFConstants.ModeAuto)
                    {
                        return false;
                    }
                }
                else
                {
                    // A value that is not an integer counts as not auto; its text is logged before
                    // returning false.
                    _Log.Error(string.Format("ReturnAllToServiceMode::CheckModeStatus:Failed to convert {0} to int", readItem.Value.ToString()));
                    return false;
                }
            }

            //return true if all object in auto mode state
            return true;
        }

      
        /// <summary>
        ////To Hide Or show controls in UI
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowControls(string name, bool status)
        {
            // A control lookup needs a controller; with none the call changes nothing.
            if (base.Controller == null)
            {
                return;
            }

            // An unknown name returns without effect, so a misspelt control name shows or hides
            // nothing and reports no error.
            IControl control = base.Controller.GetControl(name);
            if (control == null)
            {
                return;
            }
            // Only a StaticTextBlock changes visibility; a control of any other type under that
            // name is left as it is.
            StaticTextBlock textControl = control as StaticTextBlock;
            if (textControl != null)
            {
                textControl.Visible = status;
            }          
        }


        /// <summary>
        /// Change RB block mode status
        /// </summary>
        private void ChangeRBModeStatusToAuto()
        {
            //Hide all control message
            this.HideOrShowControls("PleaseWait", false);
            this.HideOrShowControls("AlreadyInService", false);
            this.HideOrShowControls("WarningPagetxt", false);
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            // While the first block is being switched, the RB waiting text is the only status text
            // made visible.
            this.HideOrShowControls("RBBlockWaitingMessage", true);

            //create instance of ChangeBlockModeStatus
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller,_Log);

            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
                // Passes the RB target and actual parameter names, taken from the
                // DeviceBlockConfigParam descriptions, after the delegate. A false argument to the
                // delegate leads to the abort page; true leads to the next step.
                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        // If the wizard or controller is gone by the time the device answers, the
                        // chain stops here and _CallBack is never invoked.
                        return;
                    }

                    //Handle RB Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // Abort path: queues the abort page, sets Back and returns to the wizard
                        // through the callback; none of the later steps run.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message               
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        //success - show completed message
                        this.HideOrShowControls("RBBlockCompletedMessage", true);

                        // After a successful mode change the mass flow rate is read. Neither
                        // response is inspected; the reads only make the next step wait until the
                        // device has answered.
                        ItemCollection itemsToRead = new ItemCollection();
                        itemsToRead.Add(new Item("MASS_FLOW_RATE"));

                        /*******verify if the controller & wizard is not null*******************/
                        if (Object.ReferenceEquals(Wizard, null)
                            || Object.ReferenceEquals(Controller, null))
                        {
                            return;
                        }
                        // First read of the item; its response is not used.
                        Controller.ReadAsync(new OperationContext(), itemsToRead, delegate(Client.ReadResponse readResponse)
                        {
                            /*******verify if the controller & wizard is not null*******************/
                            if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                            {
                                return;
                            }

                            // A second read of the same item collection; the measurement step
                            // starts only after both reads have completed.
                            Controller.ReadAsync(new OperationContext(), itemsToRead, delegate(Client.ReadResponse ReadParametrResponse)
                            {
                                /*******verify if the controller & wizard is not null*******************/
                                if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                                {
                                    return;
                                }
                               
                                // Moves to the measurement block, which reuses the
                                // changeBlockModeStatus created at the start of this step.
                                ChangeMeasurementBlockModeStatusToAuto();
                            });
                        });
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.ResourceBlockTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.ResourceBlockActualParam).ToString());
            }
        }


        /// <summary>
        /// Change Measurement block mode status
        /// </summary>
        private void ChangeMeasurementBlockModeStatusToAuto()
        {

            //Hide all control message      
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            this.HideOrShowControls("RBBlockWaitingMessage", false);
            this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
            // Only the measurement waiting text is shown; the RB texts, including the completed
            // one shown a moment ago, are hidden again.
            this.HideOrShowControls("MeasurementBlockWaitingMessage", true);

            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
                // Uses the instance created by the RB step, now with the measurement TB target and
                // actual parameter names.
                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        return;
                    }

                    //Handle Measurement Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // Same abort path as the RB step: abort page, Back, then the callback; the
                        // device TB step never starts.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message               
                        this.HideOrShowControls("RBBlockCompletedMessage", false);
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        // After success only the measurement completed text stays visible; the RB
                        // texts are hidden once more.
                        this.HideOrShowControls("MeasurementBlockCompletedMessage", true);
                        this.HideOrShowControls("MeasurementBlockWaitingMessage", false);

                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("MASS_FLOW_RATE"));

                        /*******verify if the controller & wizard is not null*******************/
                        if (Object.ReferenceEquals(Wizard, null)
                            || Object.ReferenceEquals(Controller, null))
                        {
                            return;
                        }
                        // One read of the mass flow rate, whose response is not used, separates
                        // this step from the device TB step.
                        Controller.ReadAsync(new OperationContext(), items, delegate(Client.ReadResponse readResponse)
                        {
                            /*******verify if the controller & wizard is not null*******************/
                            if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                            {
                                return;
                            }
                            // Starts the device TB step only after the read has answered and the
                            // wizard and controller are still present.
                            ChangeDeviceTBBlockModeStatusToAuto();
                        });
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
            }
        }


        /// <summary>
        /// Change Device TB block mode status
        /// </summary>
        private void ChangeDeviceTBBlockModeStatusToAuto()
        {
            //Hide all control message     
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            this.HideOrShowControls("RBBlockWaitingMessage", false);
            this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
            this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
            // The device TB waiting text is the only status text shown while this block is
            // switched.
            this.HideOrShowControls("DeviceTBBlockWaitingMessage", true);
            this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);

            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
                // Still the instance from the RB step, with the device TB target and actual
                // parameter names.
                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        return;
                    }
                    //Handle Device TB Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // A failed device TB change aborts the chain; the totalizer inventory step
                        // and those after it do not run.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message 
                        this.HideOrShowControls("RBBlockCompletedMessage", false);
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
                        this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                        // After success only the device TB completed text stays visible.
                        this.HideOrShowControls("DeviceTBBlockCompletedMessage", true);


                        ItemCollection items = new ItemCollection();

                        // Unlike the other steps, this read asks for two items, the mass flow rate
                        // and FD_SIMULATE.
                        items.Add(new Item("MASS_FLOW_RATE"));
                        items.Add(new Item("FD_SIMULATE"));

                        /*******verify if the controller & wizard is not null*******************/
                        if (Object.ReferenceEquals(Wizard, null)
                            || Object.ReferenceEquals(Controller, null))
                        {
                            return;
                        }
                        // Neither value from this read is examined; the delegate only checks that
                        // the wizard and controller remain before moving on.
                        Controller.ReadAsync(new OperationContext(), items, delegate(Client.ReadResponse readResponse)
                        {
                            /*******verify if the controller & wizard is not null*******************/
                            if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                            {
                                return;
                            }

                            // Moves to the totalizer inventory step, the last one that reuses the
                            // RB step's instance.
                            ChangeTotalInventoryTBBlockModeStatusToAuto();
                        });
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
        }



        /// <summary>
        /// Change total Inventory  block mode status
        /// </summary>
        private void ChangeTotalInventoryTBBlockModeStatusToAuto()
        {
            //Hide all control message     
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            this.HideOrShowControls("RBBlockWaitingMessage", false);
            this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
            this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
            // Hides every earlier waiting and completed text and shows only the totalizer
            // inventory waiting text.
            this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", true);
            this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
         
           
            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
               // Called on the instance from the RB step, with the totalizer inventory TB target
               // and actual parameter names.
               changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        return;
                    }

                    //Handle  Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // A failed totalizer inventory change ends the chain with the abort page
                        // and Back state.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message  
                        this.HideOrShowControls("RBBlockCompletedMessage", false);
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
                        this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                        // After success only the totalizer inventory completed text stays visible.
                        this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", true);

                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("MASS_FLOW_RATE"));

                        /*******verify if the controller & wizard is not null*******************/
                        if (Object.ReferenceEquals(Wizard, null)
                            || Object.ReferenceEquals(Controller, null))
                        {
                            return;
                        }

                        // The mass flow rate response is ignored; the read only sequences the MV
                        // step after the device has answered.
                        Controller.ReadAsync(new OperationContext(), items, delegate(Client.ReadResponse readResponse)
                        {
                            /*******verify if the controller & wizard is not null*******************/
                            if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                            {
                                return;
                            }
                            // Hands over to the MV step, which creates its own
                            // ChangeBlockModeStatus.
                            ChangeMVTBBlockModeStatusToAuto();
                        });
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.TotalizerInventoryTBActualParam).ToString());
            }
        }



        /// <summary>
        /// Change MV TB block mode status
        /// </summary>
        private void ChangeMVTBBlockModeStatusToAuto()
        {
            //Hide all control message     
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            this.HideOrShowControls("RBBlockWaitingMessage", false);
            this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
            this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
            // Shows only the MV waiting text; the texts of the four earlier steps are all hidden.
            this.HideOrShowControls("MVBlockWaitingMessage", true);
            this.HideOrShowControls("MVBlockCompletedMessage", false);
        
            //create instance of ChangeBlockModeStatus
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller,_Log);

            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
                // From this step on, each step calls a ChangeBlockModeStatus newly built on the
                // same Controller and _Log, here with the MV TB target and actual parameter names.
                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        return;
                    }

                    //Handle  Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // A failed MV change ends the chain; the CM, API and APM steps do not run.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                       this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message  
                        this.HideOrShowControls("RBBlockCompletedMessage", false);
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
                        this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
                        this.HideOrShowControls("MVBlockWaitingMessage", false);
                        // After success only the MV completed text stays visible.
                        this.HideOrShowControls("MVBlockCompletedMessage", true);                      

                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("MASS_FLOW_RATE"));

                        /*******verify if the controller & wizard is not null*******************/
                        if (Object.ReferenceEquals(Wizard, null)
                            || Object.ReferenceEquals(Controller, null))
                        {
                            return;
                        }
                        // One unused read of the mass flow rate precedes the CM step.
                        Controller.ReadAsync(new OperationContext(), items, delegate(Client.ReadResponse readResponse)
                        {
                            /*******verify if the controller & wizard is not null*******************/
                            if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                            {
                                return;
                            }
                            // Starts the CM step after the read answers and the wizard and
                            // controller are still present.
                            ChangeCMTBBlockModeStatusToAuto();
                        });
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBActualParam).ToString());
            }
        }



        /// <summary>
        /// Change CM TB block mode status
        /// </summary>
        private void ChangeCMTBBlockModeStatusToAuto()
        {
            //Hide all control message     
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            this.HideOrShowControls("RBBlockWaitingMessage", false);
            this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
            this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
            this.HideOrShowControls("MVBlockWaitingMessage", false);
            this.HideOrShowControls("MVBlockCompletedMessage", false);
            // Shows only the CM waiting text while the CM block is switched.
            this.HideOrShowControls("CMBlockWaitingMessage", true);
            this.HideOrShowControls("CMBlockCompletedMessage", false);
            
            //create instance of ChangeBlockModeStatus
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller,_Log);

            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
                // Called on a new instance with the CM TB target and actual parameter names.
                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        return;
                    }

                    //Handle  Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // A failed CM change ends the chain with the abort page; the API and APM
                        // steps do not run.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message  
                        this.HideOrShowControls("RBBlockCompletedMessage", false);
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
                        this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
                        this.HideOrShowControls("MVBlockWaitingMessage", false);
                        this.HideOrShowControls("MVBlockCompletedMessage", false);
                        this.HideOrShowControls("CMBlockWaitingMessage", false);
                        // After success only the CM completed text stays visible.
                        this.HideOrShowControls("CMBlockCompletedMessage", true);
                     
                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("MASS_FLOW_RATE"));

                        /*******verify if the controller & wizard is not null*******************/
                        if (Object.ReferenceEquals(Wizard, null)
                            || Object.ReferenceEquals(Controller, null))
                        {
                            return;
                        }
                        // The mass flow rate response is not used; it only delays the API step
                        // until the device has answered.
                        Controller.ReadAsync(new OperationContext(), items, delegate(Client.ReadResponse readResponse)
                        {
                            /*******verify if the controller & wizard is not null*******************/
                            if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                            {
                                return;
                            }
                            // Moves to the API step.
                            ChangeAPITBBlockModeStatusToAuto();
                        });
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBActualParam).ToString());
            }

        }



        /// <summary>
        /// Change API TB block mode status
        /// </summary>
        private void ChangeAPITBBlockModeStatusToAuto()
        {
            //Hide all control message     
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            this.HideOrShowControls("RBBlockWaitingMessage", false);
            this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
            this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
            this.HideOrShowControls("MVBlockWaitingMessage", false);
            this.HideOrShowControls("MVBlockCompletedMessage", false);
            this.HideOrShowControls("CMBlockWaitingMessage", false);
            this.HideOrShowControls("CMBlockCompletedMessage", false);
            // Shows only the API waiting text while this block is switched.
            this.HideOrShowControls("APIBlockWaitingMessage", true);
            this.HideOrShowControls("APIBlockCompletedMessage", false);
           
            //create instance of ChangeBlockModeStatus
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller,_Log);

            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
                // This step, named API, passes the PMTB target and actual parameter names from
                // DeviceBlockConfigParam.
                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        return;
                    }

                    //Handle API Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // A failed change here ends the chain with the abort page; the APM step
                        // does not run.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message  
                        this.HideOrShowControls("RBBlockCompletedMessage", false);
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
                        this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
                        this.HideOrShowControls("MVBlockWaitingMessage", false);
                        this.HideOrShowControls("MVBlockCompletedMessage", false);
                        this.HideOrShowControls("CMBlockWaitingMessage", false);
                        this.HideOrShowControls("CMBlockCompletedMessage", false);
                        this.HideOrShowControls("APIBlockWaitingMessage", false);
                        // After success only the API completed text stays visible.
                        this.HideOrShowControls("APIBlockCompletedMessage", true);
                    
                        ItemCollection items = new ItemCollection();
                        items.Add(new Item("MASS_FLOW_RATE"));

                        /*******verify if the controller & wizard is not null*******************/
                        if (Object.ReferenceEquals(Wizard, null)
                            || Object.ReferenceEquals(Controller, null))
                        {
                            return;
                        }
                        // One unused mass flow rate read precedes the final APM step.
                        Controller.ReadAsync(new OperationContext(), items, delegate(Client.ReadResponse readResponse)
                        {
                            /*******verify if the controller & wizard is not null*******************/
                            if (Object.ReferenceEquals(Wizard, null)
                                || Object.ReferenceEquals(Controller, null))
                            {
                                return;
                            }
                            // Starts the last step after the read answers and the wizard and
                            // controller remain.
                            ChangeAPMTBBlockModeStatusToAuto();
                        });
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.PMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.PMTBActualParam).ToString());
            }
        }



        /// <summary>
        /// Change APM TB block mode status
        /// </summary>
        private void ChangeAPMTBBlockModeStatusToAuto()
        {
            //Hide all control message     
            this.HideOrShowControls("RBBlockCompletedMessage", false);
            this.HideOrShowControls("RBBlockWaitingMessage", false);
            this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
            this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
            this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
            this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
            this.HideOrShowControls("MVBlockWaitingMessage", false);
            this.HideOrShowControls("MVBlockCompletedMessage", false);
            this.HideOrShowControls("CMBlockWaitingMessage", false);
            this.HideOrShowControls("CMBlockCompletedMessage", false);
            this.HideOrShowControls("APIBlockWaitingMessage", false);
            this.HideOrShowControls("APIBlockCompletedMessage", false);
            // Shows only the APM waiting text; every earlier status text is hidden.
            this.HideOrShowControls("APMBlockWaitingMessage", true);
            this.HideOrShowControls("APMBlockCompletedMessage", false);
          
      
            //create instance of ChangeBlockModeStatus
            changeBlockModeStatus = new ChangeBlockModeStatus(Controller,_Log);

            //Use isntance to call rb mode to auto
            if (changeBlockModeStatus != null)
            {
                // The last block, switched with the APMTB target and actual parameter names on a
                // new instance.
                changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    /*******verify if the controller & wizard is not null*******************/
                    if (Object.ReferenceEquals(Wizard, null)
                        || Object.ReferenceEquals(Controller, null))
                    {
                        return;
                    }

                    //Handle APM Mode status error,abort & next method will not be displayed
                    if (!resultCallback)
                    {
                        // A failure on the last block still aborts; the complete page is never
                        // queued.
                        this.Wizard.AddMethodPage("AbortMessagePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        this._CallBack();
                        return;
                    }
                    else
                    {
                        //success -  hide units updating status message  
                        this.HideOrShowControls("RBBlockCompletedMessage", false);
                        this.HideOrShowControls("RBBlockWaitingMessage", false);
                        this.HideOrShowControls("MeasurementBlockCompletedMessage", false);
                        this.HideOrShowControls("MeasurementBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockWaitingMessage", false);
                        this.HideOrShowControls("DeviceTBBlockCompletedMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockWaitingMessage", false);
                        this.HideOrShowControls("TotalizerInventoryBlockCompletedMessage", false);
                        this.HideOrShowControls("MVBlockWaitingMessage", false);
                        this.HideOrShowControls("MVBlockCompletedMessage", false);
                        this.HideOrShowControls("CMBlockWaitingMessage", false);
                        this.HideOrShowControls("CMBlockCompletedMessage", false);
                        this.HideOrShowControls("APIBlockWaitingMessage", false);
                        this.HideOrShowControls("APIBlockCompletedMessage", false);
                        this.HideOrShowControls("APMBlockWaitingMessage", false);
                        // After success the APM completed text is the only status text left
                        // visible.
                        this.HideOrShowControls("APMBlockCompletedMessage", true);

                        // Success on the final block ends the chain here with no read: the
                        // complete page is queued, Finish is set and the callback stored by OnNext
                        // is invoked.
                        this.Wizard.AddMethodPage("MethodCompletePage");
                        Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        this._CallBack();
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }
        }
    }
}
