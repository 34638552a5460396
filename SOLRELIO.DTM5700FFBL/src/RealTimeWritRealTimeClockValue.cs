/*
 * Final editing step of the real-time clock method. Enter labels the date-time input with the
 * current culture's short date pattern. OnNext first checks the hot items: invalid ones clear the
 * queued pages and lead to the invalid time page. Otherwise edited items are written, and a failed
 * write ends at the bad-status abort page. After a successful write, or when nothing was edited,
 * the shared blockmodeVal flag decides the ending: null finishes the method, and a value triggers
 * ChangeToAutoServiceMode, ending at the complete or the not-able-to-set-Auto page.
 */
using System.Globalization;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealTimeWritRealTimeClockValue method page
    /// </summary>
    public class RealTimeWritRealTimeClockValue : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeWritRealTimeClockValue(Util.ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Overrides default enter operation.
        /// Set Actual Time Format as label
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            if (Controller == null)
            {
                _Log.Error("RealTimeWritRealTimeClockValue :: Enter : Controller is Null", Util.LogType.Application);
                return;
            }

            /// Get Windows Date-Time format
            string shortDatePattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            // The label is set only when the page has a control named RTC_DATE_TIME and the
            // culture supplies a non-empty short date pattern.
            SOLRELIO.UI.IControl Rtc_DateTime = Controller.GetControl(DeviceHotItems.RTC_DATE_TIME.ToString());
            if (Rtc_DateTime != null && !string.IsNullOrEmpty(shortDatePattern))
            {
                // The label is applied to the bindable data item for RTC_DATE_TIME, which is
                // fetched or created here, rather than to the control itself.
                Controls.DataItem rtc_textControl = Controller.GetOrCreateBindableDataItem(DeviceHotItems.RTC_DATE_TIME.ToString());
                if (rtc_textControl == null)
                {
                    _Log.Error("RealTimeWritRealTimeClockValue :: Enter : Verification value is Null", Util.LogType.Application);
                    return;
                }
                // For an en-US culture the pattern is M/d/yyyy, giving the label "Enter Date-Time
                // (M/d/yyyy)". Other cultures show their own date order.
                string DateTimeFormatText = string.Format("Enter Date-Time ({0})", shortDatePattern);
                if (!string.IsNullOrEmpty(DateTimeFormatText))
                {
                    rtc_textControl.SetLabel(DateTimeFormatText);
                }
            }
        }

        /// <summary>
        /// Override Default OnNext to vaidate RTC_Date_Time, RTC_ and WriteRTC value
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null || Wizard == null)
            { return; }

            // Any invalid hot item abandons the queued pages, so only the invalid time page
            // follows and nothing is written.
            bool invalidHotItems = Controller.IsInValidHotItemsExist();
            if (invalidHotItems)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("RealTimeWritRealTimeClockValue :: OnNext : Wizard is null.", Util.LogType.Application);
                    return;
                }
                Wizard.AddMethodPage(NavigationPage.InValidTimePage);
                callback();
            }
            else
            {
                Wizard.SetActionButtonState(UI.MethodPageButtonState.NextDisabled);
                Wizard.SetActionButtonState(UI.MethodPageButtonState.Next);

                // Only edited items are written. An untouched page skips the write and goes
                // straight to the block mode check.
                if (Controller.IsDirty)
                {
                    Controller.WriteHotItemsAsync(Core.Priorities.Normal, (writeResponse) =>
                    {
                        if (Controller == null || Wizard == null)
                        {
                            _Log.Error("RealTimeWritRealTimeClockValue :: OnNext: Returning Null", Util.LogType.Application);
                            return;
                        }
                        if (writeResponse == null || writeResponse.ResultCollection == null)
                        {
                            _Log.Error("RealTimeWritRealTimeClockValue :: OnNext: Returning Null", Util.LogType.Application);
                            return;
                        }
                        ChangeBlockModeStatus blockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
                        // A null blockmodeVal means no mode was recorded, so the method can finish
                        // without a mode change.
                        var TargetBlockValue = Controller.GetObject(ContextFlags.blockmodeVal.ToString());

                        // A write error takes precedence over the mode check: the queued pages are
                        // cleared and the method ends at the bad-status abort page, without
                        // calling ChangeToAutoServiceMode.
                        if (SOLRELIO.Common.StatusCode.IsError(writeResponse.Status))
                        {
                            Wizard.RemoveAllPages();
                            if (Wizard == null)
                            {
                                _Log.Error("RealTimeWritRealTimeClockValue :: OnNext : Wizard is null.", Util.LogType.Application);
                                return;
                            }
                            Wizard.AddMethodPage(NavigationPage.BadStatusAbortPage);
                            callback();
                        }
                        else if (TargetBlockValue == null)
                        {
                            // Nothing to restore, so the pages are cleared and the method goes
                            // straight to completion.
                            Wizard.RemoveAllPages();
                            if (Wizard == null)
                            {
                                _Log.Error("RealTimeWritRealTimeClockValue :: OnNext : Wizard is null.", Util.LogType.Application);
                                return;
                            }
                            Wizard.AddMethodPage(NavigationPage.MethodCompletePage);
                            callback();
                        }
                        else
                        {
                            // Hides the input layout and shows the Auto layout while the
                            // asynchronous mode change runs, so the page shows progress in place.
                            HideOrShowControl("RealTimeLayout2", false);
                            HideOrShowControl("AutoLayout", true);
                            // The TB target and actual parameters are passed by their enum
                            // descriptions. The callback's bool chooses between the
                            // not-able-to-set-Auto page and the complete page.
                            blockModeStatus.ChangeToAutoServiceMode((resultCallback) =>
                            {
                                if (Controller == null || Wizard == null)
                                {
                                    return;
                                }
                                if (resultCallback == false)
                                {
                                    // A failed mode change still advances, to a page reporting
                                    // that Auto could not be set, so Next always leads somewhere
                                    // on this path.
                                    Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.NotAbleToSetAutoPage);
                                    callback();
                                }
                                else
                                {
                                    Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.MethodCompletePage);
                                    callback();
                                }
                            }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                        }
                    });
                }
                else
                {
                    // Same mode check and Auto restore as in the write callback, run directly
                    // because there was nothing to write.
                    ChangeBlockModeStatus blockModeStatus = new ChangeBlockModeStatus(Controller, _Log);
                    var TargetBlockValue = Controller.GetObject(ContextFlags.blockmodeVal.ToString());

                    if (TargetBlockValue == null)
                    {
                        Wizard.RemoveAllPages();
                        if (Wizard == null)
                        {
                            _Log.Error("RealTimeWritRealTimeClockValue :: OnNext : Wizard is null.", Util.LogType.Application);
                            return;
                        }
                        Wizard.AddMethodPage(NavigationPage.MethodCompletePage);
                        callback();
                    }
                    else
                    {
                        HideOrShowControl("RealTimeLayout2", false);
                        HideOrShowControl("AutoLayout", true);
                        blockModeStatus.ChangeToAutoServiceMode((resultCallback) =>
                        {
                            if (Controller == null || Wizard == null)
                            {
                                return;
                            }
                            if (resultCallback == false)
                            {
                                Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.NotAbleToSetAutoPage);
                                callback();
                            }
                            else
                            {
                                Wizard.AddMethodPage(SOLRELIO.DTM5700FFBL.NavigationPage.MethodCompletePage);
                                callback();
                            }
                        }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Helper function used to show or hide the method pages.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            // Any control with the given name is toggled, not only static text blocks, which lets
            // this helper hide and show the named layouts. A missing name is ignored.
            SOLRELIO.UI.IControl stackLayout = Controller.GetControl(name);
            if (stackLayout != null)
            {
                SOLRELIO.UI.IControl static_TextBlock = stackLayout;
                if (static_TextBlock != null)
                {
                    static_TextBlock.Visible = status;
                }
            }
        }
    }
}
