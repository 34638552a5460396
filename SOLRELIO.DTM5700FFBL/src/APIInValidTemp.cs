/*
 * Handles Next after a rejected temperature: drops every queued wizard page, queues
 * APITemperaturePage for a fresh entry and runs the callback to load it. A null Controller or
 * Wizard stops it before any page change.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class APIInValidTemp : MethodPage
    {
        public APIInValidTemp(ILogger logger)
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
                _Log.Error("APIInValidTemp::OnNext(): Wizard is null.");
                return;
            }
            // Clearing first makes APITemperaturePage the only queued page that the callback
            // loads.
            Wizard.RemoveAllPages();
            if (Wizard == null)
            {
                _Log.Error("APIEnterValue :: OnNext : Wizard is null.");
                return;
            }
            Wizard.AddMethodPage("APITemperaturePage");
            callback();

        }
    }
}
