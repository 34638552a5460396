/*
 * Validates and writes the custom time zone offset. OnNext parses the item's user value as a
 * double and rejects anything outside -24 to 24 by queuing the offset validation page. Otherwise
 * it writes edited hot items and moves on to the daylight page. An invalid hot item clears all
 * queued pages and ends the method at the bad-status abort page.
 */
using System;
using SOLRELIO.Controls;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealtimeOffset method
    /// </summary>
    public class RealTimeOffsetValue : Controls.MethodPage
    {
        /// <summary>
        /// The Constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeOffsetValue(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        
        /// <summary>
        /// The Overrides default enter operation 
        /// </summary>
        public override void Enter()
        {
            base.Enter();
        }

        /// <summary>
        /// Overrides default onNext operation
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("RealTimeOffsetValue :: OnNext : value is Null", Util.LogType.Application);
                return;
            }

            DataItem rtc_offset = Controller.GetItem(DeviceHotItems.RTC_TIME_ZONE_OFFSET.ToString());
            // UserValue holds the entered value. Without it there is nothing to validate, so the
            // error is logged and no page is queued.
            if (rtc_offset == null || rtc_offset.UserValue == null)
            {
                _Log.Error("RealTimeOffsetValue :: OnNext : value is Null", Util.LogType.Application);
                return;
            }

            // Checked before parsing, so an entry the controller already flags as invalid ends the
            // method instead of reaching the range check.
            bool invalidHotItems = Controller.IsInValidHotItemsExist();
            if (invalidHotItems)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("RealTimeOffsetValue :: OnNext : Wizard is null.", Util.LogType.Application);
                    return;
                }
                Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.BadStatusAbortPage);
                callback();
            }
            else
            {
                double tzoffset = 0;

                // Double.TryParse without a format provider uses the current culture, so the
                // decimal separator follows the system settings. Text that does not parse leaves
                // the page where it is.
                if (!Double.TryParse(rtc_offset.UserValue.ToString(), out tzoffset))
                    return;

                // Bounds are inclusive: 24 and -24 pass, while 24.5 or -25 go to the validation
                // page.
                if (tzoffset < -24 || tzoffset > 24)
                {
                    Wizard.AddMethodPage(NavigationPage.OffsetValidationPage);
                    callback();
                }
                else
                {
                    if (Controller.IsDirty)
                    {
                        // Written only when something was edited. A write error routes to the
                        // bad-status abort page; success continues to the daylight page.
                        Controller.WriteHotItemsAsync(Core.Priorities.Normal, (writeResponse) =>
                            {
                                if (Controller == null || Controller.Device == null || Wizard == null)
                                {
                                    return;
                                }
                                if (writeResponse == null || writeResponse.ResultCollection == null)
                                {
                                    _Log.Error("RealTimeOffsetValue :: OnNext : writeResponse or Collection is Null", Util.LogType.Application);
                                    return;
                                }
                                if (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status))
                                {
                                    _Log.Error(string.Format("RealTimeOffsetValue : Write is Failed, Response Code : {0}", writeResponse.Status.Code), Util.LogType.Application);
                                    Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.BadStatusAbortPage);
                                    callback();
                                }
                                else
                                {
                                    // Drops an offset validation page that an earlier out-of-range
                                    // entry may have queued, so it is not shown after a successful
                                    // write.
                                    Wizard.RemovePage(NavigationPage.OffsetValidationPage);
                                    Wizard.AddMethodPage(NavigationPage.DayLightPage);
                                    callback();
                                }
                            });
                    }
                    else
                    {
                        // Nothing was edited, so no write is made and the daylight page follows
                        // directly.
                        Wizard.AddMethodPage(NavigationPage.DayLightPage);
                        callback();
                    }

                }
            }
        }
    }
}
