/*
 * Handles the time zone step of the real-time clock method. Enter reads RTC_TIME_ZONE from the
 * device so the page shows a current value, then re-enables Next whether or not the read
 * succeeded. OnNext writes any edited hot items and then branches on the time zone value: 33 leads
 * to the offset page, and anything else to the daylight page. When a write is made, the value is
 * read again from the controller afterwards, so the branch follows what was just written.
 */
using System;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealTimeClockWriteTimeZone method page
    /// </summary>
    public class RealTimeClockWriteTimeZone : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeClockWriteTimeZone(Util.ILogger logger)
            : base(logger)
        {
        }


        /// <summary>
        /// Overrides default enter operation
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            if (Controller == null) { return; }

            // Next stays disabled until the asynchronous read returns, so the user cannot advance
            // before the read completes.
            Wizard.SetActionButtonState(UI.MethodPageButtonState.NextDisabled);
            Data.ItemCollection items = new Data.ItemCollection();
            items.Add(new Data.Item(DeviceHotItems.RTC_TIME_ZONE.ToString()));
            Controller.ReadAsync(new SOLRELIO.Common.OperationContext(), items, (Client.ReadResponse readResponse) =>
                {
                    if (Controller == null || Controller.Device == null || Wizard == null || readResponse == null)
                    {
                        _Log.Error("RealTimeClockWriteTimeZone:: Enter: value is Null", Util.LogType.Application);
                        return;
                    }
                    // Both outcomes enable Next. A failed read is only logged, and the user can
                    // still set a value and continue.
                    if (SOLRELIO.Common.StatusCode.IsGood(readResponse.Status))
                    {
                        _Log.Info("RealTimeClockWriteTimeZone:: Enter: Read successfull", Util.LogType.Application);
                        Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                    }
                    else
                    {
                        _Log.Error("RealTimeClockWriteTimeZone :: Enter : Read Failed", Util.LogType.Application);
                        Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);
                    }
                });
        }

        /// <summary>
        /// Overrides default onNext operation
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {

            if (Controller == null) { return; }
            // Defaults to 0 when the item or its value is missing, which takes the daylight
            // branch.
            int timeZoneValue = 0;
            DataItem RTC_TimeZone = Controller.GetItem(DeviceHotItems.RTC_TIME_ZONE.ToString());
            if (RTC_TimeZone != null && RTC_TimeZone.Value != null)
            {
                // Convert.ToInt16 throws if the value cannot be converted or lies outside -32768
                // to 32767.
                timeZoneValue = Convert.ToInt16(RTC_TimeZone.Value);
            }
            // IsDirty marks edited hot items. A write is issued only in that case, before any
            // navigation.
            if (Controller.IsDirty)
            {
                Controller.WriteHotItemsAsync(Core.Priorities.Normal, (writeresponse) =>
                   {
                       if (Controller == null || Controller.Device == null || Wizard == null)
                       {
                           return;
                       }
                       if (writeresponse == null || writeresponse.ResultCollection == null)
                       {
                           _Log.Error("RealTimeClockWriteTimeZone :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", Util.LogType.Application);
                           return;
                       }

                       // A failed write ends the method at the bad-status abort page, and the time
                       // zone branch is skipped.
                       if (SOLRELIO.Common.StatusCode.IsError(writeresponse.Status))
                       {
                           _Log.Error(string.Format("RealTimeClockWriteTimeZone :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), Util.LogType.Application);
                           Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.BadStatusAbortPage);
                           callback();
                           return;
                       }
                       // Read again after the write, so a change from, say, 5 to 33 now leads to
                       // the offset page rather than the daylight page.
                       DataItem rtc_TimeZone = Controller.GetItem(DeviceHotItems.RTC_TIME_ZONE.ToString());
                       if (rtc_TimeZone != null && rtc_TimeZone.Value != null)
                       {
                           timeZoneValue = Convert.ToInt16(rtc_TimeZone.Value);
                       }

                       if (timeZoneValue == 33)
                       {
                           Wizard.AddMethodPage(NavigationPage.OffsetPage);
                           callback();
                       }
                       else
                       {
                           Wizard.AddMethodPage(NavigationPage.DayLightPage);
                           callback();
                       }
                   });
            }
            else if (timeZoneValue == 33)
            {
                Wizard.AddMethodPage(NavigationPage.OffsetPage);
                callback();
            }
            else
            {
                Wizard.AddMethodPage(NavigationPage.DayLightPage);
                callback();
            }
        }
    }
}
