namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Linq;
    using SOLRELIO.Controls;
    using SOLRELIO.Client;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Delegates;
    using SOLRELIO.Common;
    
    #region DateTimeSetting
    /// <summary>
    /// This class Shows and configures the device with necessary details
    /// </summary>
    public class DateTimeSetting: MethodPage
    {
        public DateTimeSetting(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Overrides the Enter function of Method Page Controller
        /// Update the visibility and contents of controls and buttons on the page.
        /// </summary>
        public override void Enter()
        {
            if (Wizard == null)
            {
                return;
            }
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }

        /// <summary>
        /// Navigates to the time zone page or the real time clock page
        /// based on the user's choice on the date time setting page
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Controller.Device) || (null == Wizard))
            {
                _Log.Error("DateTimeSetting: OnNext: Controller Not Found, Controller or wizard is null", LogType.FileOnly | LogType.Application);
                return;
            }

            DataItemCollection bindableItemCollection = Controller.BindableItemCollection;
            if (null == bindableItemCollection)
            {
                _Log.Error("DateTimeSetting:OnNext:Failed to navigate, BindableItemCollection is null", LogType.FileOnly | LogType.Application);
                return;
            }
            // Only the string "True" counts as chosen, so a null or any other user value falls
            // through to the next branch.
            if (bindableItemCollection.Contains("btn_Yes")
                    && null != bindableItemCollection["btn_Yes"].UserValue && bindableItemCollection["btn_Yes"].UserValue.ToString() == "True")
            {
                // Clearing queued pages before adding the next one keeps exactly one follow-on
                // page in the wizard.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("DateTimeSetting :: OnNext : Wizard is null.", LogType.FileOnly | LogType.Application);
                    return;
                }
                // Choosing Yes leads to the time zone page first; from there the flow continues to
                // offset or daylight saving and then to the real time clock.
                Wizard.AddMethodPage("APMTimeZonePage");
                callback.Invoke();
            }
            else if (bindableItemCollection.Contains("btn_No")
                     && null != bindableItemCollection["btn_No"].UserValue && bindableItemCollection["btn_No"].UserValue.ToString() == "True")
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("DateTimeSetting :: OnNext : Wizard is null.", LogType.FileOnly | LogType.Application);
                    return;
                }
                // Choosing No skips the time zone, offset and daylight pages and goes straight to
                // the real time clock page.
                Wizard.AddMethodPage("RealTimeClockPage");
                callback.Invoke();
            }
            else
            {
                _Log.Error("DateTimeSetting::OnNext:Cannot Find Controls", LogType.Application | LogType.FileOnly);
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
            }
        }
    }
    #endregion DateTimeSetting
}
