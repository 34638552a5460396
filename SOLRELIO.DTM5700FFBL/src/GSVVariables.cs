using System;
using System.Linq;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Device;


namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Device write and read callback to check given volumetric flow is under PER limit or not
    /// </summary>
    public class GSVVariables : MethodPage
    {
        /// <summary>
        /// Logger used for the block mode change.
        /// </summary>
        private ILogger _Logger=null;
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="logger"></param>
        public GSVVariables(ILogger logger):base(logger)
        {
            // This logger is handed to the block mode change in PlaceInAutoMode.
            _Logger = logger;
        }
       
        /// <summary>
        /// Device write and read callback to check given volumetric flow is under PER limit or not.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
           if (Controller == null)
            {
                return;
            }

           //Checking for values that are "bad" in Hotitemlist
           bool _IsExist = Controller.IsInValidHotItemsExist();

           if (_IsExist)
           {
               // All queued pages are dropped so that only the bad status page follows.
               Wizard.RemoveAllPages();

               if (Wizard == null)
               {
                   _Log.Error("GSVVariables :: OnNext : Wizard is null.", LogType.FileOnly);
                   return;
               }
               this.Wizard.AddMethodPage("BadStatusAbortPage");
               callback.Invoke();
               return;
           }
           else
           {
               // The unit item must exist and hold a value, because its value decides whether the
               // special unit page follows.
               SOLRELIO.Controls.EnumDataItem unitItem = Controller.GetItem("GSV_FLOW_UNITS") as EnumDataItem;
               //Validate the uiunit
               if (unitItem == null || unitItem.UserValue == null)
               {
                   _Log.Error("GSVVariables :: OnNext : unitItem or  unitItem.UserValue is Null.", LogType.FileOnly);
                   return;
               }

               // The Busy state keeps the user from pressing Next again while the write runs.
               Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
               //Write variables to the device
               if (Controller.IsDirty)
               {
                   // Only changed items are written; when nothing changed the write is skipped and
                   // the same routing runs below.
                   Controller.WriteHotItemsAsync(Priorities.High, delegate(WriteResponse writeResponse)
                   {
                       //Validate Controller, writeResponse and writeResponse result collection.
                       if (Controller == null || Wizard == null)
                       {
                           _Log.Error("GSVVariables :: OnNext : Controller or  Wizard is Null.", LogType.FileOnly);
                           return;
                       }
                       if (writeResponse == null || writeResponse.ResultCollection == null)
                       {
                           _Log.Error("GSVVariables :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                           return;
                       }
                       //Check whether write operation failed or not
                       if (StatusCode.IsError(writeResponse.Status.Code))
                       {
                           _Log.Error(string.Format("GSVVariables :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                           Wizard.AddMethodPage("BadStatusAbortPage");
                           callback.Invoke();
                       }
                       else
                       {
                           // Unit code 253 needs the special unit settings, so that page comes
                           // before the block is returned to auto.
                           if (unitItem.UserValue.ToString() == "253")
                           {
                               //Check whether Base unit is selected
                               Wizard.AddMethodPage("GSVSpecialUnitPage");
                               callback.Invoke();
                           }
                           else
                           {
                               // GSVSetupFlow stores blockmodeVal when the block was in Auto; when
                               // it is null the block is not returned to auto mode and the method
                               // ends.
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
                       }
                   });                                  
                   // The write callback does the routing, so the routing below must not also run.
                   return;
               }
               else
               {
                   if (unitItem.UserValue.ToString() == "253")
                   {
                       //Check whether Base unit is selected
                       Wizard.AddMethodPage("GSVSpecialUnitPage");
                       callback.Invoke();
                       return;
                   }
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
        public void HideOrShowControl(string name, bool status)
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
        /// Address, Restore and PlaceinAutoMode only for the GSV method
        /// </summary>
        /// <param name="callback" type="LoadNextCallback">To server tell whether to go to next page or not</param>
        public void PlaceInAutoMode(LoadNextCallback callback)
        {            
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
        /// Functionality to remove the pages when re-entered.
        /// </summary>
        public override void ReEnter()
        {
            base.ReEnter();
            // The special unit page is removed on re-entry so that it is not queued twice when the
            // unit is chosen again.
            this.Wizard.RemovePage("GSVSpecialUnitPage");
        } 
    }
}
