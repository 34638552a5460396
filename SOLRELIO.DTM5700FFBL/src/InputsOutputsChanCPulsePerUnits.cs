/*
 * Writes the frequency output's FO_PULSES_PER_UNIT value to the device when the user presses Next.
 * If invalid pending hot items exist, the wizard goes straight to the abort page. Otherwise the
 * single user value is written online. On success, unless ProcessAbort is set, the queued pages
 * are replaced by the success page before the callback fires; an error status queues the abort
 * page instead.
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
    public class InputsOutputsChanCPulsePerUnits : MethodPage
    {
 
        #region Constructor
        public InputsOutputsChanCPulsePerUnits(ILogger logger)
            : base(logger)
        {
        }
        #endregion

        #region Method Page Overriding functions
        public override void OnNext(LoadNextCallback callback)
        {

            if (Controller == null)
                return;

            // Invalid pending hot items stop the step before anything is written, and the queue is
            // cleared so the abort page is the only page that follows.
            bool isHotItemsExist =  Controller.IsInValidHotItemsExist();
            if(isHotItemsExist)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("InputsOutputsChanCPulsePerUnits :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("AbortPage");
                callback.Invoke();
                return;
            }

            // If the item or its user value is missing, the page logs and returns without invoking
            // the callback, so the wizard stays on this page.
            DataItem pulsesPerUnitItem =  Controller.GetItem("FO_PULSES_PER_UNIT");
            if (pulsesPerUnitItem == null || pulsesPerUnitItem.UserValue == null)
            {
                _Log.Error("InputsOutputsChanCPulsePerUnits :: OnNext : pulsesPerUnitItem or  pulsesPerUnitItem.UserValue is Null.", LogType.FileOnly);
                return;
            }

                   
            Wizard.IsWidgetEnabled = false;

            ItemValueCollection writeCollection = new ItemValueCollection();
            writeCollection.Add(new ItemValue("FO_PULSES_PER_UNIT", pulsesPerUnitItem.UserValue));

            // This context sets only priority and online mode; no SessionID is passed with the
            // write.
            Controller.WriteAsync(new OperationContext { Priority = Priorities.Normal, OperationMode = OperationMode.Online },
               writeCollection,
               delegate(WriteResponse writeResponse)
               {

                    if (Controller == null || Wizard == null)
                       return;    

                   if (writeResponse == null || writeResponse.ResultCollection == null)
                   {
                       _Log.Error("InputsOutputsChanCPulsePerUnits :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.FileOnly);
                       return;
                   }

                   if (StatusCode.IsError(writeResponse.Status))
                   {
                       _Log.Error(String.Format("InputsOutputsChanCPulsePerUnits :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                       Wizard.AddMethodPage("AbortPage");
                       callback.Invoke();
                       return;
                   }

                  // If ProcessAbort is set, a successful write ends without invoking the callback,
                  // so the wizard does not advance from this page.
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
