namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Device;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APIAbortOnBuiltInError
    /// </summary>
    public class APIAbortOnBuiltInError : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="APIAbortOnBuiltInError"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APIAbortOnBuiltInError(ILogger logger)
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

            if (this.Wizard == null)
            {
                this._Log.Error("APIAbortOnBuiltInError::OnNext(): Wizard is null.");
                return;
            }

            // blockmodeVal is set only when the setup flow took the block out of service, so null
            // means there is no mode to restore.
            object blockmode = this.Controller.GetObject("blockmodeVal");
            if (blockmode == null)
            {
                // Nothing was changed on the block, so the run can simply end on the cancelled
                // page.
                this.Wizard.AddMethodPage("MethodCancelledPage");
            }
            else
            {
                // The block was put out of service, so the abort path must return it to automatic
                // mode first.
                this.Wizard.AddMethodPage("APIReturnToAutoMode");
            }

            // The callback runs only after a page has been queued; the early returns above never
            // invoke it, so the wizard does not advance.
            callback.Invoke();
        }
    }
}
