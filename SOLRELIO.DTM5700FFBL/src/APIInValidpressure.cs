/*
 * Handles Next after a rejected pressure: drops every queued wizard page, queues
 * APIPressureReEnterPage for a fresh entry and runs the callback to load it. A null Controller or
 * Wizard stops it before any page change.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class APIInValidpressure : MethodPage
    {
        public APIInValidpressure(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            if (Wizard == null)
            {
                _Log.Error("APIInValidpressure::OnNext(): Wizard is null.");
                return;
            }
            // Clearing first makes APIPressureReEnterPage the only queued page that the callback
            // loads.
            Wizard.RemoveAllPages();
            if (Wizard == null)
            {
                _Log.Error("APIEnterValue :: OnNext : Wizard is null.");
                return;
            }
            Wizard.AddMethodPage("APIPressureReEnterPage");
            callback();

        }
    }
}
