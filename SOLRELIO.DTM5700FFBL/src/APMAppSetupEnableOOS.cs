/*
 * Moves the APM transducer block to Out of Service when the user presses Next, then picks the next
 * wizard page from the result. ChangeBlockModeStatus makes the mode change using the APM target
 * and actual parameter names and reports success as a bool. On failure only NotAbleToSetOOSPage is
 * queued. On success APMFeatureReturnToAutoMode is registered as the abort method, and then
 * SelectFluidTypePage is queued.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Controls;
    using SOLRELIO.Data;
    using SOLRELIO.Device;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APMAppSetupEnableOOS
    /// </summary>
    public class APMAppSetupEnableOOS : MethodPage
    {
        /// <summary>
        /// logger instance
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="APMAppSetupEnableOOS"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APMAppSetupEnableOOS(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        /// <summary>
        /// Function OnNext
        /// To set the mode to OOS
        /// </summary>
        /// <param name="callback">The Callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if ((this.Controller == null) || (this.Controller.Device == null))
            {
                return;
            }

            // The button stays disabled while the asynchronous mode change runs, and the callback
            // below is the only place the wizard moves on.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ChangeBlockModeStatus blockModeChange = new ChangeBlockModeStatus(this.Controller, this._Log);

            if (blockModeChange != null)
            {
                blockModeChange.ChangeToOOSMode(resultCallback =>
                {
                    // The result arrives later, so the controller and wizard are checked again; if
                    // either is gone, the callback is not invoked.
                    if ((this.Controller == null) || (this.Wizard == null))
                    {
                        return;
                    }

                    if (!resultCallback)
                    {
                        this._Log.Error("APMAppSetupEnableOOS :: OnNext :  Failed to write APM TB target value");
                        this.Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();
                        return;
                    }

                    // This is registered only after OOS is confirmed; the failure path adds no
                    // abort method.
                    this.Wizard.AddAbortMethod("APMFeatureReturnToAutoMode", true);
                    this.Wizard.AddMethodPage("SelectFluidTypePage");
                    callback.Invoke();
                    return;
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }
        }
    }
}
