/*
 * Shows the contract totals step and writes its pending edits to the device. Enter relabels the
 * date-time text control with the culture's short date pattern and enables Next. OnNext checks the
 * controller's hot items and writes them asynchronously only when the controller is dirty. It then
 * queues either the bad status abort page or the return-to-auto page before invoking the callback.
 * Hot items are cleared only after a successful write or when nothing was dirty.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Globalization;
    using SOLRELIO.Controls;
    using SOLRELIO.Client;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Delegates;
    using SOLRELIO.Common;
    
    public class APMContractTotals : MethodPage
    {
        private ILogger _Logger;

        public APMContractTotals(ILogger logger)
            : base(logger)
        {
            this._Logger = logger;
        }

        /// <summary>
        /// Overrides the Enter function of Method Page Controller
        /// Update the visibility and contents of controls and buttons on the page.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Wizard.IsWidgetEnabled = true;
            // Next is enabled before the controller check, so the button stays usable even when
            // the label cannot be updated.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);

            if (null == Controller)
            {
                _Log.Error("WritRealTimeClockValue :: Enter : Controller is Null", LogType.FileOnly | LogType.Application);
                return;
            }
            // The label shows the current culture's short date pattern, so the user sees the order
            // of day, month and year. Under en-US, for example, it reads "Current Date-Time
            // (M/d/yyyy)".
            string dateFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            IControl control = Controller.GetControl("APM_RTC_DATE_TIME");
            if (control != null && !String.IsNullOrEmpty(dateFormat))
            {
                // A control of any other type yields null here, and Enter ends after logging.
                TextControl txtControl = control as TextControl;
                if (null == txtControl)
                {
                    _Log.Error("WritRealTimeClockValue :: Enter : Verification value is Null", LogType.FileOnly | LogType.Application);
                    return;
                }
                //// Update the time label with the date format

                string label = String.Format("Current Date-Time ({0})", dateFormat);
                if (!String.IsNullOrEmpty(label))
                {
                    txtControl.SetLabel(label);
                }                   
            }  
            
        }

        /// <summary>
        /// Writes the contract tottals value to the device
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((this.Controller == null) || (this.Controller.Device == null))
            {
                _Log.Error("APMContractTotals :: OnNext : Verification value is NULL", LogType.FileOnly | LogType.Application);
                return;
            }

            if (null == this.Wizard)
            {
                _Log.Error("APMContractTotals:: OnNext: wizard is null", LogType.FileOnly | LogType.Application);
                return;
            }
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            //// Check Write status  and if all the hot items are Invalid.
            bool isInValidHotItemsExist = this.Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {
                this.Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }
            // Only a dirty controller triggers a device write; otherwise the page goes straight to
            // the return-to-auto step.
            if ((this.Controller.IsDirty))
            {
                // The write completes later on a callback, so Controller, Device and Wizard are
                // checked again inside it before use.
                this.Controller.WriteHotItemsAsync(Priorities.Normal, writeResponse =>
                {
                    if ((this.Controller == null) || (this.Controller.Device == null) || (null == this.Wizard))
                    {
                        _Log.Error("APMContractTotals :: OnNext : Verification value is NULL", LogType.FileOnly | LogType.Application);
                        return;
                    }
                    if ((null == writeResponse) || (null == writeResponse.ResultCollection))
                    {
                        _Log.Error("APMContractTotals :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.Application | LogType.FileOnly);
                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }
                    // A write whose overall status is an error is routed to the abort page, and
                    // the hot items are left in place.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("APMContractTotals :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), LogType.FileOnly | LogType.Application);
                        this.Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }
                    // After a good write the pending edits are emptied, and only then is the
                    // return-to-auto page queued.
                    this.Controller.ClearAllHotItems();
                    this.Wizard.AddMethodPage("DeviceReturnToAutoPage");
                    callback.Invoke();
                });
            }
            else
            {
                // With nothing to write, the pending items are still cleared, and the flow moves
                // on as it does after a successful write.
                this.Controller.ClearAllHotItems();
                this.Wizard.AddMethodPage("DeviceReturnToAutoPage");
                callback.Invoke();
                return;
            }           
        }
    }
}
