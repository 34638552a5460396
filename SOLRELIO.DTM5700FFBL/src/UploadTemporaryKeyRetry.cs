/*
 * Retry page for the temporary key upload. It sends the user back to the previous page on the
 * first two Next presses and, on the third, replaces all pages with AbortPermanentLicencePage. The
 * retry count lives in the page instance and is not reset here.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadTemporaryKeyRetry : MethodPage
    {
        #region fields
        int _CounterValueTemp = 0;
        #endregion
        #region construction
        public UploadTemporaryKeyRetry(ILogger logger)
            : base(logger)
        {
        }
        #endregion
        #region override
        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard == null || Controller == null)
                return;
            // Trace: the count goes from 0 to 1 and then from 1 to 2, going back each time, and
            // once it reaches 2 the next press aborts.
            if (_CounterValueTemp < 2)
            {
                _CounterValueTemp = _CounterValueTemp + 1;
                // Going back does not invoke the callback.
                Wizard.NavigateBack();
                return;
            }
            if (Wizard == null)
            {
                _Log.Error("UploadTemporaryKeyRetry :: OnNext : Wizard is Null.", LogType.Application);
                return;
            }
            Wizard.RemoveAllPages();
            if (Wizard == null)
            {
                _Log.Error("UploadTemporaryKeyRetry :: OnNext : Wizard is null.", LogType.Application);
                return;
            }
            Wizard.AddMethodPage("AbortPermanentLicencePage");
            // The callback is invoked only on the abort path, after the wizard's pages have been
            // replaced.
            callback.Invoke();
        }
        #endregion
    }
}
