/*
 * On Next, steps the wizard back to the previous page instead of queuing one and does not run the
 * callback; a null Wizard makes it a no-op.
 */
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    public class APIInValidThermal : MethodPage
    {
        public APIInValidThermal(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Wizard == null)
                return;
            Wizard.NavigateBack();
        }
    }
}
