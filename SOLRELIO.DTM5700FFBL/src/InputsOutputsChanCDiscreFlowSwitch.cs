/*
 * Runs the last write step of a wizard page. On Next, pending hot items that fail validation send
 * the wizard to the abort page. Otherwise the user's flow rate switch source, setpoint and
 * hysteresis values go to the device in one online write, and the wizard then queues either the
 * abort page or the success page and invokes the callback so it can advance. Enter only sets the
 * action button and reads nothing from the device, so the values come from the data items the
 * controller already holds.
 */
using System;


using SOLRELIO.UI;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class InputsOutputsChanCDiscreFlowSwitch : MethodPage
    {

        #region Constructor
        public InputsOutputsChanCDiscreFlowSwitch(ILogger logger)
            : base(logger)
        {

        }

  

        #endregion

        #region MethodPage Overrides
        public override void Enter()
        {           
            base.Enter();
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            // When invalid pending hot items exist, all queued pages are cleared first, so the
            // abort page is the only page that follows.
            bool isHotItemsExist = Controller.IsInValidHotItemsExist();

            if (isHotItemsExist)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsChanCDiscreFlowSwitch :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }

            // Each of the three items must exist and hold a user value. If one is missing, the
            // page logs and returns without invoking the callback, so the wizard stays on this
            // page.
            DataItem sourceItem = Controller.GetItem("FLW_RATE_SW_SOURCE");
            if (sourceItem == null || sourceItem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCDiscreFlowSwitch :: OnNext : sourceItem or sourceItem.UserValue is Null.", LogType.FileOnly);
                return;
            }

            DataItem setPointItem = Controller.GetItem("FLW_RATE_SW_SETPOINT");
            if (setPointItem == null || setPointItem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCDiscreFlowSwitch :: OnNext : setPointItem or setPointItem.UserValue is Null.", LogType.FileOnly);
                return;
            }

            DataItem hysterisisItem = Controller.GetItem("FLW_RATE_SW_HYS");
            if (hysterisisItem == null || hysterisisItem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCDiscreFlowSwitch :: OnNext : hysterisisItem or hysterisisItem.UserValue is Null.", LogType.FileOnly);
                return;
            }

            // The widget is disabled before the asynchronous write starts, so values cannot be
            // edited while it is in flight; nothing in this class enables it again.
            Wizard.IsWidgetEnabled = false;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            ItemValueCollection writeCollection = new ItemValueCollection();
            writeCollection.Add(new ItemValue("FLW_RATE_SW_SOURCE", sourceItem.UserValue));
            writeCollection.Add(new ItemValue("FLW_RATE_SW_SETPOINT", setPointItem.UserValue));
            writeCollection.Add(new ItemValue("FLW_RATE_SW_HYS", hysterisisItem.UserValue));

            // The write carries the controller's session ID. An error status queues AbortPage, a
            // success queues ConfigurationSuccessful, and a null response or result collection
            // only logs, leaving the wizard without a callback.
            Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, SessionID = Controller.SessionID, Priority = Priorities.Normal },
              writeCollection,
              delegate(WriteResponse writeResponse)
              {
                  // If Controller or Wizard is null when the response arrives, it is handled like
                  // a cancellation: the result is dropped and no page is queued.
                  if (Controller == null || Wizard == null)
                      return;

                  if (writeResponse == null || writeResponse.ResultCollection == null)
                  {
                      _Log.Error("InputsOutputsChanCDiscreFlowSwitch :: Enter : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                      return;
                  }

                  if (StatusCode.IsError(writeResponse.Status))
                  {
                      _Log.Error(String.Format("InputsOutputsChanCDiscreFlowSwitch :: Enter : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                      Wizard.AddMethodPage("AbortPage");
                      callback.Invoke();
                      return;
                  }

                  Wizard.AddMethodPage("ConfigurationSuccessful");                  
                  callback.Invoke();
              });  
        }

        public override void OnBack()
        {
             base.OnBack();  
        }
        #endregion MethodPage Overrides      
    }
}
