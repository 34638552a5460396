/*
 * Starts meter verification with the fault alarm set. On Next it writes FRF_EN = 1 and
 * FRF_MV_FAULT_ALARM = 1 to the device, waits two seconds off the callback thread, then registers
 * MVAborted as the abort page and queues MeterVerificationInProgress. A failed write status queues
 * BadStatusAbortPage instead. The wizard moves on only when callback is called, which happens once
 * on each of those two paths.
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
    public class MVHoldFaultValue : MethodPage
    {
        private ILogger _log;
        public MVHoldFaultValue(ILogger logger) : base(logger)
        {
            this._log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (this.Controller == null)
            {
                return;
            }
            // The Next state is set and then Disabled before the write starts; the page that
            // follows decides when Next is enabled again.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            var writeData = new ItemValueCollection
                         {
                            new ItemValue("FRF_EN",1),
                            new ItemValue("FRF_MV_FAULT_ALARM",1)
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


                         // On a null response nothing is queued and callback is not called, so the
                         // wizard stays on this page with the button disabled.
                         if (this.Controller == null || this.Wizard == null || writeResponse == null || writeResponse.ResultCollection == null)
                         {
                             _Log.Error("MVHoldFaultValue :: OnNext : Controller or Wizard or WriteResponse is null.",LogType.FileOnly);
                             return;
                         }

                         // A bad status routes to BadStatusAbortPage; the page is queued before
                         // callback so that the wizard loads it.
                         if (StatusCode.IsError(writeResponse.Status.Code))
                         {
                             _Log.Error(string.Format("MVHoldFaultValue :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                             this.Wizard.AddMethodPage("BadStatusAbortPage");
                             callback();
                             return;
                         }
                        // The two-second wait runs on a thread-pool thread, so the write callback
                        // returns at once instead of blocking for the wait.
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
            // Controller and Wizard are checked again once the two seconds have passed; if either
            // is null, nothing is queued and callback is not called.
            if (this.Controller == null || this.Wizard ==null)
            {
                _Log.Error("MVHoldFaultValue :: MVSetDelay2Secs : Controller or array or array.Length is Null", SOLRELIO.Util.LogType.FileOnly);
                return;
            }   
            
            // MVAborted becomes the abort page now that the run has started;
            // MeterVerificationInProgress removes it again once a final state arrives.
            this.Wizard.AddAbortMethod("MVAborted", true);            
            this.Wizard.AddMethodPage("MeterVerificationInProgress");
            callback();
            return;
        }
    }
}
