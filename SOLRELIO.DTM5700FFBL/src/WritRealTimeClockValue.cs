/*
 * Collects and writes the real time clock value. Enter relabels the date-time text control with
 * the current culture's short date pattern. OnNext sends invalid entries to the invalid time page,
 * writes dirty hot items asynchronously, and queues the contract totals page on success. With
 * nothing dirty it clears the queued pages and goes to contract totals directly. A write error
 * queues the bad status abort page instead.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Globalization;
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Common;
    using SOLRELIO.Data;
    
    
    public class WritRealTimeClockValue : MethodPage
    {
        public WritRealTimeClockValue(ILogger logger)
            : base(logger)
        {
            _Log = logger;

        }

        /// <summary>
        /// Overrides the Enter function of Method Page Controller
        /// Update the visibility and contents of controls and buttons on the page.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            if (null == Controller)
            {
                _Log.Error("WritRealTimeClockValue :: Enter : Controller is Null", LogType.FileOnly | LogType.Application);
                return;
            }
            // Under en-US the label reads "Enter Date-Time (M/d/yyyy)", which tells the user the
            // date order to type.
            string dateFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            IControl control = Controller.GetControl("APM_RTC_DATE_TIME");
            // An empty pattern or a missing control leaves the existing label untouched.
            if (control != null && !String.IsNullOrEmpty(dateFormat))
            {
                TextControl txtControl = control as TextControl;
                if (null == txtControl)
                {
                    _Log.Error("WritRealTimeClockValue :: Enter : Verification value is Null", LogType.FileOnly | LogType.Application);
                    return;
                }
                //// Update the time label with the date format

                string label = String.Format("Enter Date-Time ({0})", dateFormat);
                if (!String.IsNullOrEmpty(label))
                {
                    txtControl.SetLabel(label);
                }  
                
            }   
        }

        /// <summary>
        /// Writes the real time clock value and calls the contract totals page,
        /// or the invalid time page if the entered value is invalid
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Wizard))
            {
                return;
            }
            // Any invalid hot item drops every queued page and leads only to the invalid time
            // page; nothing is written.
            bool isInValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (isInValidHotItemsExist)
            {

                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("WritRealTimeClockValue :: OnNext : Wizard is null.", LogType.FileOnly | LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("InValidTimePage");
                callback.Invoke();
                return;
            }
            // Only a dirty controller writes, and the result arrives on the callback after this
            // method has returned.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Priorities.Normal, writeResponse =>
                {
                    if ((null == Controller) ||
                        (null == Wizard))
                    {
                        _Log.Error("WritRealTimeClockValue :: OnNext: Returning Null", LogType.FileOnly | LogType.Application);

                        return;
                    }
                    if ((null == writeResponse) || (null == writeResponse.ResultCollection))
                    {
                        _Log.Error("WritRealTimeClockValue :: OnNext: Returning Null", LogType.FileOnly | LogType.Application);
                        return;
                    }
                    // An error status leads to the abort page, and no further page is queued.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback.Invoke();
                        return;
                    }                    
                    Wizard.AddMethodPage("ContractTotalsPage");
                    callback.Invoke();                    
                });
            }
            else
            {
                // With nothing to write, the queued pages are removed before contract totals is
                // added, so it is the only page left.
                Wizard.RemoveAllPages();
                if (Wizard != null)
                {
                    Wizard.AddMethodPage("ContractTotalsPage");
                    callback.Invoke();
                }
            }   
        }
    }
}
