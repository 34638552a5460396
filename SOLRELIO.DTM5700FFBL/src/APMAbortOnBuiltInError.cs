/*
 * Picks the page that follows this step. When the controller holds no "blockmodeVal" object, the
 * wizard queues the method cancel page. Otherwise it queues the page that returns the APM block to
 * automatic mode. It then invokes the callback so the wizard loads that page.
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

    
    
    public class APMAbortOnBuiltInError : MethodPage
    {
        public APMAbortOnBuiltInError(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Calls the Corrsponding page based on BlockMode Flag.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (null == Controller)
            { 
                return;
            }
            object bModeVal = Controller.GetObject("blockmodeVal");
            if (null == bModeVal)
            {
                Wizard.AddMethodPage("MethodCancelPage");
            }
            else
            {
                Wizard.AddMethodPage("APMReturnToAutoMode");
            }
            callback.Invoke();
        }
    }
}
