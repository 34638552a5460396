/*
 * Shows the frequency output scaling step of the wizard. Enter reads six frequency output items
 * online, copies the results onto the controller's matching data items and then enables the
 * widget. OnNext writes nothing to the device: it checks the user's scaling choice and either
 * queues a page for choosing the scaling parameters, or clears the queue and ends on the success
 * page. OnBack sets the Next button state again after the base class has handled going back.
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
    public class InputsOutputsChanCFreqOutputScaling : MethodPage
    {
        #region Constructor
        public InputsOutputsChanCFreqOutputScaling(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region MethodPage Overrides
        public override void Enter()
        {
            if (Controller == null)
                return;

            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("FO_SCALING_METHOD"));
            readItems.Add(new Item("FO_FRQ_FAC"));
            readItems.Add(new Item("FO_FLOW_FAC"));
            readItems.Add(new Item("FO_PULSES_PER_UNIT"));
            readItems.Add(new Item("FO_UNITS_PER_PULSE"));
            readItems.Add(new Item("FO_SRC_UNITS"));

            // Only results whose name matches a controller data item are applied; any others are
            // ignored.
            Controller.ReadAsync(new OperationContext { SessionID = Controller.SessionID, OperationMode = OperationMode.Online },
               readItems,
               delegate(ReadResponse readResponse)
               {
                    if (Controller == null || Wizard == null)
                       return;

                   if (readResponse == null || readResponse.ResultCollection == null)
                   {
                       _Log.Error("InputsOutputsChanCFreqOutputScaling :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                       return;
                   }

                   if (StatusCode.IsError(readResponse.Status))
                   {
                       _Log.Error(String.Format("InputsOutputsChanCFreqOutputScaling :: Enter : Read is Failed, Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                       return;
                   }
                   // A non-null ProcessAbort object means the values are not applied and the
                   // widget is not enabled.
                   object process = Controller.GetObject("ProcessAbort");

                  if(process == null)
                   {    
                      foreach (ItemValueResult ivr in readResponse.ResultCollection)
                      {
                          if (ivr != null)
                          {
                              if (  Controller != null)
                              {
                                  DataItem dataItem =  Controller.GetItem(ivr.Name);

                                  if (dataItem != null)
                                      dataItem.SetDeviceValue(ivr);
                              }
                          }
                      }
                      
                       Wizard.IsWidgetEnabled = true;
                       Wizard.SetActionButtonState(MethodPageButtonState.Next);
                   }
               });
        }

        public override void OnNext(LoadNextCallback callback)
        {
                 
           if (Controller == null)
                return;
        
           // The scaling branch is taken only when the user value's string form is exactly "1". A
           // missing item, a null value, or any other value such as "0" or "1.0" falls through to
           // the success path.
           DataItem scalingMethod = Controller.GetItem("FREQUENT_OUTPUT_SCALING");
           if (scalingMethod != null && scalingMethod.UserValue != null && scalingMethod.UserValue.ToString() == "1")
            {
                 // Unlike the success path, this branch does not clear the queued pages before
                 // adding the scaling page.
                 Wizard.AddMethodPage("ChooseFreqOutScalingPage");
                 callback.Invoke();
               return;
           }
               
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsChanCFreqOutputScaling :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;                 
                }
            Wizard.AddMethodPage("ConfigurationSuccessful");
            callback.Invoke();

        }

        public override void OnBack()
        {
            base.OnBack();
            // The button state is set after base.OnBack, so it applies to this page once the base
            // class has finished.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }
        #endregion MethodPage Overrides
    }
}
