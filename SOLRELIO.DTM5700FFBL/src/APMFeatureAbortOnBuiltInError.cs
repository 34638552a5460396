namespace SOLRELIO.DTM5700FFBL
{
   using SOLRELIO.Client;
   using SOLRELIO.Controls;
   using SOLRELIO.Data;
   using SOLRELIO.Delegates;
   using SOLRELIO.UI;
   using SOLRELIO.Util;

  /// <summary>
  /// Class APMFeatureAbortOnBuiltInError
  /// </summary>
    public class APMFeatureAbortOnBuiltInError : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="APMFeatureAbortOnBuiltInError"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APMFeatureAbortOnBuiltInError(ILogger logger)
            : base(logger)
        {
        }

        /// <summary>
        /// Function OnNext
        /// Adds method page based on the conditions
        /// </summary>
        /// <param name="callback">The Callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (this.Controller == null)
            {
                return;
            }

            // blockmodeVal is null unless setup took the block out of service.
            object blockmode = this.Controller.GetObject("blockmodeVal");

            if (blockmode == null)
            {
                // Wizard is used without a null check; the API variant of this page checks it.
                this.Wizard.AddMethodPage("MethodCancelledPage");
            }
            else
            {
                // Restoring automatic mode is queued first because the block was left out of
                // service.
                this.Wizard.AddMethodPage("APMFeatureReturnToAutoMode");
            }

            callback.Invoke();
        }
    }
}
