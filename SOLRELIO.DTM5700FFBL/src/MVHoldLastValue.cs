/*
 * Starts meter verification with the fault alarm cleared. On Next it writes FRF_EN = 1 and
 * FRF_MV_FAULT_ALARM = 0 to the device, waits two seconds on a thread-pool thread, then registers
 * MVAborted as the abort page and queues MeterVerificationInProgress. A failed write status queues
 * BadStatusAbortPage instead. The wizard advances only through callback, which is called once on
 * each of those two paths.
 */
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Threading;
using System.Windows.Threading;

namespace SOLRELIO.DTM5700FFBL
{
    public class MVHoldLastValue : MethodPage
    {
        private ILogger _log;
        public MVHoldLastValue(ILogger logger) : base(logger)
        {
            this._log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (this.Controller == null)
            {
                return;
            }
            // The Next state is set and then Disabled before the write;
            // MeterVerificationInProgress enables Next later.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            var writeData = new ItemValueCollection
                         {
                            new ItemValue("FRF_EN",1),
                            new ItemValue("FRF_MV_FAULT_ALARM",0)
                         };

            this.Controller.WriteAsync(
                     new OperationContext
                     {
                         Priority = Priorities.Normal,
                         OperationMode = OperationMode.Online
                     },
                     writeData,
                     new DeviceWriteCallback(delegate(WriteResponse writeResponse)
                     {


                         // A missing response queues no page and skips callback, so the wizard
                         // stays here with the button disabled.
                         if (this.Controller == null || this.Wizard == null || writeResponse == null || writeResponse.ResultCollection == null)
                         {
                             _Log.Error("MVHoldLastValue :: OnNext() : Controller or Wizard or WriteResponse or WriteResponse.ResultCollection is null.",LogType.FileOnly);
                             
                             return;
                         }

                         // A bad status queues BadStatusAbortPage before calling callback, so the
                         // wizard loads that page.
                         if (StatusCode.IsError(writeResponse.Status.Code))
                         {
                            _Log.Error(string.Format("MVHoldLastValue :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code),LogType.FileOnly);
                             this.Wizard.AddMethodPage("BadStatusAbortPage");
                             callback();
                             return;
                         }

                        // Sleeping on a thread-pool thread keeps the write callback from blocking
                        // for two seconds.
                        System.Threading.ThreadPool.QueueUserWorkItem(delegate (Object state)
                        {
                            MVSetDelay2Secs(callback);
                        });


                     })
                 );
        }

        /// <summary>
        /// Function to Set 2 sec Delay and Configure the Meter Verifcation In Progress Method Page 
        /// </summary>
        /// <param name="callback">callback variable</param>
        private void MVSetDelay2Secs(LoadNextCallback callback)
        {
            Thread.Sleep(2000);
            // If Controller or Wizard is null after the wait, nothing is queued and callback is
            // not called.
            if (this.Controller == null || this.Wizard==null)
            {
                return;
            }           
            // MVAborted is the abort page while the run is in progress; the progress page removes
            // it once polling stops.
            this.Wizard.AddAbortMethod("MVAborted", true);
            this.Wizard.AddMethodPage("MeterVerificationInProgress");
            callback();
            return;
        }
    }
}
