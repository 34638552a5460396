/*
 * Bad-status page for the temperature offset method. On Next it clears every queued page, queues
 * TemperatureOffsetPage again so the user returns to offset entry, and invokes the wizard
 * callback.
 */
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Data;
using System.Windows.Ink;
using SOLRELIO.Delegates;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Device;
using System.Windows;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for TemperatureOffsetBadStatus.xaml
    /// </summary>
    public class TemperatureOffsetBadStatus : MethodPage
    {
        public TemperatureOffsetBadStatus(ILogger logger)
            : base(logger)
        {

        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {

            if (Controller == null)
            {
                return;
            }
            // Clearing first leaves TemperatureOffsetPage as the only queued page.
            Wizard.RemoveAllPages();

            if (Wizard == null)
            {
                _Log.Error("TemperatureOffsetBadStatus :: OnNext : Wizard is null.", LogType.FileOnly);
                return;
            }
            Wizard.AddMethodPage("TemperatureOffsetPage");
            callback.Invoke();

        }
    }
}
