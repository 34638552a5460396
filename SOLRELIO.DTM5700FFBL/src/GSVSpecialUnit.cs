using System;
using System.Linq;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Device;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Function to display the Base Unit/Base Time/Conversion Factor/Conversion Flowing Unit
    /// </summary>
    public class GSVSpecialUnit : MethodPage
    {
        /// <summary>
        /// Logger used for the block mode change.
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="logger"></param>
        public GSVSpecialUnit(ILogger logger):base(logger)
        {
            // This logger is handed to the block mode change in PlaceInAutoMode.
            _Logger = logger;
        }    
        /// <summary>
        /// Enter
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }
           
            // The page stays Busy until the read completes; on a failed read it stays Busy.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            //ItemCollection to read item values.
            ItemCollection gsvItems = new ItemCollection();            
            // The base unit, base time, factor and flow text make up the special unit settings
            // shown on this page.
            gsvItems.Add(new Item("GSV_FLOW_BASEUNIT"));
            gsvItems.Add(new Item("GSV_FLOW_BASETIME"));            
            gsvItems.Add(new Item("GSV_FLOWFACTOR"));            
            gsvItems.Add(new Item("GSV_FLOWTEXT"));
            //Read data from device  for the items in ItemCollection
            Controller.ReadAsync(new OperationContext(){SessionID=Controller.SessionID, OperationMode = OperationMode.Offline }, gsvItems, delegate(ReadResponse readResponse)
            {
                if(Controller == null || Wizard == null)
                {
                    return;
                }                                    
                //Make sure that readresponse and resultcollection are not null
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("GSVSpecialUnit :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }

                //check whether read operation failed or not
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("GSVSpecialUnit :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.FileOnly);                    
                    return;
                }
                else
                {                    
                                        
                    //Check whether a Restore/Abort method is executing or not. If yes, enable Page cancel button for all pages
                    object _IsAbortMethod = Controller.GetObject("AbortMethod");                                
                    // While an abort or restore method runs, the read values are not shown and the
                    // buttons stay Busy.
                    if (_IsAbortMethod == null)
                    {
                        DataItem widget = null;
                        foreach (ItemValueResult ivr in readResponse.ResultCollection)
                        {
                            if (ivr != null && Controller != null)
                            {
                                 // Only results whose name matches a data item on the page update
                                 // a widget; others are skipped.
                                 widget = Controller.GetItem(ivr.Name);
                                if (widget != null)
                                {
                                    //Set values for all the widgets
                                    widget.SetDeviceValue(ivr);
                                }
                            }
                        }                        
                        Wizard.IsWidgetEnabled = true;
                        //Toset the next button control is available in the method page,Use the Action button available in the Wizard.
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    }
                    return;
                }
            });
          }
        /// <summary>
        /// Function to display the Base unit/Base Time/Conversion Factor/Conversion Flowing unit
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            //Checking for values that are "bad" in Hotitemlist
            if (Controller == null)
            {
                return;
            }
            bool _IsExist = Controller.IsInValidHotItemsExist();

            if (_IsExist)
            {
                // All queued pages are dropped so that only the bad status page follows.
                Wizard.RemoveAllPages();

                if (Wizard == null)
                {
                    _Log.Error("GSVSpecialUnit :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                this.Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }
            else
            {
                Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                //Write variables to the device
                if (Controller.IsDirty)
                {
                    // Only changed items are written; with nothing changed the block mode routing
                    // below runs directly.
                    Controller.WriteHotItemsAsync(Priorities.High, delegate(WriteResponse writeResponse)
                    {
                        //Validate Controller, writeResponse and writeResponse result collection.
                        if (Controller == null || Wizard == null)
                        {
                            _Log.Error("GSVSpecialUnit :: OnNext : Controller or  Wizard is Null.", LogType.FileOnly);
                            return;
                        }
                        if (writeResponse == null || writeResponse.ResultCollection == null)
                        {
                            _Log.Error("GSVSpecialUnit :: OnNext : writeResponse or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                            return;
                        }
                        //Check whether write operation failed or not
                        if (StatusCode.IsError(writeResponse.Status.Code))
                        {
                            _Log.Error(string.Format("GSVSpecialUnit :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback.Invoke();
                        }
                        else
                        {
                            // GSVSetupFlow stores blockmodeVal when the block was in Auto; when it
                            // is null the block is not returned to auto mode and the method ends.
                            object ModeValue = Controller.GetObject("blockmodeVal");
                            //if the user has not changed the block mode
                            if (ModeValue == null)
                            {
                                Wizard.AddMethodPage("MethodCompletePage");
                                callback.Invoke();
                            }
                            else
                            {
                                //Place in auto mode
                                PlaceInAutoMode(callback);
                            }
                        }
                    });                    
                    // The write callback does the routing, so the routing below must not also run.
                    return;
                }
            }
            object ModeVal = Controller.GetObject("blockmodeVal");
            if (ModeVal == null)
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }
            else
            {
                //Place in auto mode
                PlaceInAutoMode(callback);
            }
        }

        /// <summary>
        /// This method hides or shows the stackLayout element.
        /// </summary>
        /// <param name="name">WidgetControl's name</param>
        /// <param name="status">Boolean value to Show or Hide the control; if true then it will be visible.</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Controls that are missing are ignored without error.
            IControl control = Controller.GetControl(name);

            if (control != null)
            {
                IControl stack = control;

                if (stack != null)
                {
                    stack.Visible = status;
                }
            }
        }
        /// <summary>
        /// Places the device block back in auto mode.
        /// </summary>
        /// <param name="callback" type="LoadNextCallback">To server tell whether to go to next page or not</param>
        public void PlaceInAutoMode(LoadNextCallback callback)
        {            
            //To disable the Next button in Method page 
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            //Manage stack for bin value display
            this.HideOrShowControl("Stack1", false);
            this.HideOrShowControl("Stack2", true);
            //Removing the 'ReturnToAutoMode' method to restore the DTM from Out of Service after abort method button
            Wizard.RemoveAbortMethod("ReturnToAutoMode");
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockMode != null)
            {
                changeBlockMode.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }
                    if (resultCallback == true)
                    {
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback.Invoke();
                    }
                    else
                    {
                        // A failed return to auto still advances the wizard, to a page that
                        // reports it.
                        this.Wizard.AddMethodPage("NotAbleToSetAutoPage");
                        callback.Invoke();
                    }
                }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Functionality when cancel button is clicked for the method.
        /// </summary>
        public override void OnBack()
        {
            base.OnBack();
            // Going back restores the Next button state replaced by Next1 in Enter.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }
    }
}
