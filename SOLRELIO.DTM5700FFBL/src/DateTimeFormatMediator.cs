/*
 * Labels the RTC_DATE_TIME text control with the current culture's short date pattern each time
 * the widget activates. Under en-US, for example, the label becomes "Current Date-Time
 * (M/d/yyyy)". A missing controller or device, or a control that is not a TextControl, stops it
 * with a file-only error log. A missing control or an empty pattern is logged as well, and the
 * label keeps its previous text.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.DeviceUI.Mediators;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class DateTimeFormatMediator : WidgetMediatorBase
    {
        #region Constructtor

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeFormatMediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="logger">The logger.</param>
        public DateTimeFormatMediator(string name, IWidgetController dataConfiguration, ILogger logger)
            : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        #endregion

        /// <summary>
        /// Called when [widget activate].
        /// </summary>
        public override void OnWidgetActivate()
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("DateTimeFormatMediator :: Initialize : verification value is NULL", LogType.FileOnly);
                return;
            }

            // CurrentCulture is read on every activation, so a change of culture shows up the next
            // time the widget is activated.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            var format = culture.DateTimeFormat.ShortDatePattern;

            IControl control = _WidgetController.GetControl("RTC_DATE_TIME");

            // Both the control and a non-empty pattern are required. Otherwise the else branch
            // logs and the label is left as it was.
            if (control != null && !string.IsNullOrEmpty(format))
            {
                TextControl rtcDetails = control as TextControl;
                if (rtcDetails == null)
                {
                    _Log.Error("RealTimeWritRealTimeClockValue :: Enter : Verification value is Null", LogType.FileOnly);
                    return;
                }

                // The pattern is inserted verbatim in parentheses. It is not a formatted date,
                // only the format the date uses.
                var text = string.Format("Current Date-Time ({0})", format);

                if (!string.IsNullOrEmpty(text))
                {
                    rtcDetails.SetLabel(text);
                }
            }
            else
            {
                _Log.Error("DateTimeFormatMediator :: OnWidgetActivate : control or dateformat is Null.", LogType.FileOnly);
            }
        }
    }
}
