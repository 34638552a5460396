/*
 * Handles Next on the page shown after an invalid time entry. It clears every queued wizard page,
 * queues the real time clock page so the user enters the time again, and invokes the callback.
 * Without a controller or wizard it only logs.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.Common;

    
    public class APMInValidTime : MethodPage
    {
        public APMInValidTime(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Disables inValid Time page and calls the rTC Page.
        /// </summary>
        /// <param name="callback">Result callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((null == Controller) || (null == Wizard))
            {
                _Log.Error("APMInValidTime :: OnNext : Controller or Wizard is Null.", LogType.FileOnly | LogType.Application);
                return;
            }

            // Removing all pages first means the clock page is the only page that follows.
            Wizard.RemoveAllPages();
            if (Wizard == null)
            {
                _Log.Error("WritRealTimeClockValue :: OnNext : Wizard is null.", LogType.FileOnly | LogType.Application);
                return;
            }
            Wizard.AddMethodPage("RealTimeClockPage");
            callback.Invoke();
        }
    }
}
