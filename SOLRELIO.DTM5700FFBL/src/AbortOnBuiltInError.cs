/*
 * Picks the page that follows an abort. If no block mode was saved under the shared "blockmodeVal"
 * object, the wizard goes to CancelPage; otherwise it goes to ReturnToAutoMode.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class AbortOnBuiltInError : MethodPage
    {
        #region Constructor

        public AbortOnBuiltInError(ILogger logger)
            : base(logger)
        {
        }

        #endregion

        #region Public Methods

        public override void OnNext(LoadNextCallback callback)
        {
            // If controller is null, do nothing
            if (Controller == null)
            {
                // The callback is not called here, so the wizard gets no next page.
                return;
            }
            object blockModeObject = Controller.GetObject("blockmodeVal");
            // PreviousZeroFlow sets blockmodeVal when it finds the measurement transducer block in
            // auto mode, so null means no mode change needs undoing.
            if (blockModeObject == null)
            {
                Wizard.AddMethodPage("CancelPage");
            }
            else
            {
                Wizard.AddMethodPage("ReturnToAutoMode");
            }
            callback();

        }
        #endregion
    }
}
