/*
 * Handles a fault settings page built on the MAO_FLT_ACT, MAO_FLT_LEV, MAO_DIR and MAO_SRC_VAR
 * items. Enter reads these four items online and loads them into data items. It shows
 * DirectionLayout for a fixed set of source variable codes and swaps Layout6 for Layout1. OnNext
 * checks the fault level against a range chosen by the fault action, aborts if invalid hot items
 * exist, and writes the hot items only when the controller is dirty. It then ends on the success
 * page and sets chanConfigured to 1. HideOrShowControl is the shared helper that sets a named
 * control's visibility.
 */
using System;


using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Util;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    #region InputsOutputsChannelBFaultPage
    public class InputsOutputsChannelBFaultPage : MethodPage
    {
       #region Constructor
        public InputsOutputsChannelBFaultPage(ILogger logger) : base(logger)
        {

            


        }
        #endregion
  
        #region methodpage overrides
        public override void Enter()
        {

            if(Controller == null)
            return;

            // The button state is set before the read starts and set again once the values have
            // been loaded.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("MAO_FLT_ACT"));
            readItems.Add(new Item("MAO_FLT_LEV"));
            readItems.Add(new Item("MAO_DIR"));
            readItems.Add(new Item("MAO_SRC_VAR"));
            // The read is bound to the controller's session; if Controller or Wizard has gone by
            // the time the response arrives, the response is ignored.
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online },
              readItems,
              delegate(ReadResponse readResponse)
              {
                  //if it is Cancelled just return
                  if (Controller == null || Wizard == null)
                      return;

                  if (readResponse == null || readResponse.ResultCollection == null)
                  {
                      _Log.Error("InputsOutputsChannelBFaultPage :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                      return;
                  }

                  if (StatusCode.IsError(readResponse.Status))
                  {
                      _Log.Error(String.Format("InputsOutputsChannelBFaultPage :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                      return;
                  }

                  object process = Controller.GetObject("ProcessAbort");

                  if (process == null)
                  {
                      foreach (ItemValueResult ivr in readResponse.ResultCollection)
                      {
                          if (ivr != null)
                          {
                              if (Controller != null)
                              {
                                  DataItem dataItem = Controller.GetItem(ivr.Name);

                                  if (dataItem != null)
                                      dataItem.SetDeviceValue(ivr);
                              }

                              // MAO_SRC_VAR is inspected right after its value has been stored.
                              // Its raw Value must parse as an unsigned 16-bit number.
                              if (ivr != null && ivr.Name == "MAO_SRC_VAR")
                              {

                                  ushort MaoSrcVariable;

                                  // A parse failure returns from the whole callback, so later
                                  // results are not applied, the layouts are not switched and the
                                  // widget is not enabled. For example, both "-1" and "70000" fail
                                  // ushort parsing.
                                  if (!ushort.TryParse(ivr.Value.ToString(), out MaoSrcVariable))
                                  {
                                      _Log.Error(String.Format("ChannelBFaultPage :: Enter : Failed to TryParse the object : {0}", ivr.Value), LogType.FileOnly);
                                      return;
                                   }

                                // Only the listed source codes make DirectionLayout visible. Any
                                // other code leaves the layout's visibility as it was; this code
                                // never hides it.
                                switch (MaoSrcVariable)
                                {
                                    case 0:
                                    case 5:
                                    case 62:
                                    case 16:
                                    case 23:
                                    case 26:
                                    case 29:
                                    case 73:
                                    case 75:
                                    case 78:
                                    case 81:
                                        IControl control = Controller.GetControl("DirectionLayout");
                                        if (control != null)
                                        {
                                            IControl parent = control;
                                            if (parent != null)
                                                parent.Visible = true;
                                        }
                                        break;
                                }
                              }
                          }
                      }

                      // Layout6 is hidden and Layout1 shown after every successful read with
                      // ProcessAbort unset, whatever the source variable is.
                      HideOrShowControl("Layout6", false);
                      HideOrShowControl("Layout1", true);    
                     
                      Wizard.IsWidgetEnabled = true;
                      Wizard.SetActionButtonState(MethodPageButtonState.Next);
                  }
              });
        }
        public override void OnNext(LoadNextCallback callback)
        {

            // Controller.Device is required here because validation failures are reported through
            // its user dialog.
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : Controller or Controller.Device is Null.", LogType.FileOnly);
                return;
            }

            EnumDataItem faultAction = Controller.GetItem("MAO_FLT_ACT") as EnumDataItem;
            if (faultAction == null || faultAction.UserValue == null)
            {
                _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : Validation value is Null.", LogType.FileOnly);
                return;
            }


            byte fault_action;
            // The fault action must parse as a byte; its value selects which range the fault level
            // is checked against below.
            if (!byte.TryParse(faultAction.UserValue.ToString(), out (fault_action)))
            {
                _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : Validation value is Null.", LogType.FileOnly);
                return;
            }

            
            DataItem faultValue = Controller.GetItem("MAO_FLT_LEV");
            if (faultValue == null || faultValue.UserValue == null)
            {
                _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : Validation value is Null.", LogType.FileOnly);
                return;
            }

         
            float fault_value;
            // A fault level that is not a number shows the invalid value dialog and keeps the user
            // on this page.
            if (!float.TryParse(faultValue.UserValue.ToString(), out (fault_value)))
            {
                _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : Validation value is Null.", LogType.FileOnly);
                Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("res_Invalidvalue"), "res_headerDevice", MessageButtons.OK, MessageType.Information, MessageDefault.Button4, false);
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
                return;
            }

            // Action 0 accepts 21 to 23 inclusive, so 22.5 passes and 23.1 fails. Action 1 accepts
            // 1.0 to 3.6, so 3.6 passes and 0.9 fails. Any other action value skips the range
            // check entirely.
            if (fault_action == 0)
            {
                if (fault_value > 23 || fault_value < 21)
                {
                    Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("res_Invalidvalue"), "res_headerDevice", MessageButtons.OK, MessageType.Information, MessageDefault.Button4, false);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    return;
                }
            }
            else if (fault_action == 1)
            {
                if (fault_value > 3.6 || fault_value < 1.0)
                {
                    Controller.Device.ShowUserDialog(Controller.Device.ResourceProvider.GetString("res_Invalidvalue"), "res_headerDevice", MessageButtons.OK, MessageType.Information, MessageDefault.Button4, false);
                    Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    return;
                }
            }

            // The range check runs before the hot item check, so an out-of-range level is reported
            // even when other invalid hot items are pending.
            bool isHotItemsExist = Controller.IsInValidHotItemsExist();
           
            if (isHotItemsExist)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }
      
            Wizard.IsWidgetEnabled = false;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

           // The device is written only when the controller is dirty. When nothing has changed,
           // the page goes straight to the success page without contacting the device.
           if (Controller.IsDirty)
            {

                // WriteHotItemsAsync writes the controller's pending hot items rather than a list
                // built on this page.
                Controller.WriteHotItemsAsync(Priorities.Normal, delegate(WriteResponse writeResponse)
                {

                    if (Controller == null || Wizard == null)
                        return;

                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                        return;
                    }

                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(String.Format("InputsOutputsChannelBFaultPage :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                        Wizard.AddMethodPage("AbortPage");
                        callback.Invoke();
                        return;
                    }
                    // On this path chanConfigured is set only after a successful write with
                    // ProcessAbort unset; a write error queues the abort page and leaves it
                    // untouched.
                    object processAbort = Controller.GetObject("ProcessAbort");
                    if (processAbort == null)
                    {
                        Wizard.RemoveAllPages();
                        if (Wizard != null)
                        {
                            Controller.SetObject("chanConfigured", 1);
                            Wizard.AddMethodPage("ConfigurationSuccessful");
                          
                            callback.Invoke();
                        }
                    }

                });
            }
            else
            {
                
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsChannelBFaultPage :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("ConfigurationSuccessful");
                // With no changes to write, chanConfigured is set to 1 unconditionally once the
                // success page has been queued.
                Controller.SetObject("chanConfigured", 1);
                callback.Invoke();
               
            }

        }

        public override void OnBack()
        {
            base.OnBack();
        }

        /// <summary>
        /// Sets Visible on the named control; a name the controller cannot resolve is silently
        /// ignored. Controller must not be null here; the only callers run in the read callback
        /// after its null check.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl parent = control;
                if (parent != null)
                    parent.Visible = status;
            }
        }
        #endregion MethodPage Overrides
    }
    #endregion InputsOutputsChannelBFaultPage
}
