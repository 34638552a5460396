/*
 * Chooses where the wizard goes after a built-in error stops the real-time clock method. If a
 * block mode was recorded in the shared context, the next page restores Auto mode. Otherwise the
 * method goes straight to the cancel page.
 */
namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// RealTimeAbortOnBuiltInError method
    /// </summary>
    public class RealTimeAbortOnBuiltInError : Controls.MethodPage
    {
        /// <summary>
        /// The constructor with param
        /// </summary>
        /// <param name="logger"></param>
        public RealTimeAbortOnBuiltInError(Util.ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Overrides default onNext operation.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            // Without a controller there is no context to read, so no page is queued and the
            // callback is never called.
            if (Controller == null)
            {
                return;
            }
            // blockmodeVal is a context object shared between pages. The clock flow selector
            // stores ModeAuto under it when the device's TB reports Auto.
            object resultFlag = Controller.GetObject(ContextFlags.blockmodeVal.ToString());
            if (resultFlag == null)
            {
                Wizard.AddMethodPage(NavigationPage.MethodCancelPage);
            }
            else
            {
                Wizard.AddMethodPage(NavigationPage.RealTimeReturnToAutoMode);
            }
            callback();
        }
    }
}
