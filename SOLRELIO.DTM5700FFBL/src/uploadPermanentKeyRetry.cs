/*
 * Retry page for the permanent license upload. The first two Next presses clear the hot items and
 * navigate back for another attempt. The third press clears the queued pages and queues
 * AbortPermanentLicencePage.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadPermanentKeyRetry : MethodPage
    {
        /// <summary>
        /// This counts the retries made through this page instance; it is never reset here.
        /// </summary>
        private int _CounterValue = 0;
        public UploadPermanentKeyRetry(ILogger logger)
        : base(logger)
        {
            //Empty constructor
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null)
                return;
            // The counter passes 0 and 1, so two retries are allowed and the third press aborts.
            if (_CounterValue < 2)
            {
                _CounterValue = _CounterValue + 1;
                // Hot items are cleared before going back, so values from the failed attempt are
                // not carried into the next one.
                Controller.ClearAllHotItems();
                // This path moves the wizard with NavigateBack and does not call callback.
                Wizard.NavigateBack();
            }
            else
            {
                if (Wizard == null)
                {
                    _Log.Error("UploadPermanentKeyRetry :: OnNext : Wizard is Null.", LogType.FileOnly);
                    return;
                }
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("UploadPermanentKeyRetry :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }
                Wizard.AddMethodPage("AbortPermanentLicencePage");
                callback();
            }
        }
    }
}
