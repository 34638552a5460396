/*
 * Writes the FO_FLOW_FAC value to the device when the user presses Next. If invalid pending hot
 * items exist, the queue is cleared and the wizard goes to the abort page. Otherwise the single
 * user value is written online. A write error queues the abort page, while a success with no
 * ProcessAbort set replaces the queued pages with the success page.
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
    public class InputsOutputsChanCRateFactor : MethodPage
    {

        #region Constructor
        public InputsOutputsChanCRateFactor(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Method Page Overriding functions
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            // This check runs before the item is looked up, so invalid pending values abort the
            // step even when FO_FLOW_FAC itself holds a value.
            bool isHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isHotItemsExist)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsChanCRateFactor :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }

            // If the item or its user value is missing, the page logs and returns with no
            // callback, so the user stays here.
            DataItem freqRateFactor = Controller.GetItem("FO_FLOW_FAC");
            if (freqRateFactor == null || freqRateFactor.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCRateFactor :: OnNext : freqRateFactor or  freqRateFactor.UserValue is Null.", LogType.FileOnly);
                return;
            }

            Wizard.IsWidgetEnabled = false;     

            ItemValueCollection writeCollection = new ItemValueCollection();
            writeCollection.Add(new ItemValue("FO_FLOW_FAC", freqRateFactor.UserValue));

            // As with the pulses-per-unit page, no SessionID is set; only priority and online mode
            // are passed.
            Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal, OperationMode = OperationMode.Online},
               writeCollection,
               delegate(WriteResponse writeResponse)
               {
                    if (Controller == null || Wizard == null)
                       return;


                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       _Log.Error("InputsOutputsChanCRateFactor :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                       return;
                   }

                   if (StatusCode.IsError(writeResponse.Status))
                   {
                       _Log.Error(String.Format("InputsOutputsChanCRateFactor :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                       Wizard.AddMethodPage("AbortPage");
                       callback.Invoke();
                       return;
                   }
                  // The success page is queued only when ProcessAbort is unset; otherwise the
                  // callback never runs after a successful write.
                  object process = Controller.GetObject("ProcessAbort");

                   if(process == null)
                   {
                       Wizard.RemoveAllPages();
                       if (Wizard != null)
                       {
                           Wizard.AddMethodPage("ConfigurationSuccessful");
                           callback.Invoke();
                       }
                   }
               });
        }
        #endregion 
    }
}
