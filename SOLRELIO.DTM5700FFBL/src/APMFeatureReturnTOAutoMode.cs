/*
 * Returns the APM transducer block to Auto as soon as the page is entered and reports the result
 * through text controls instead of moving to another page. The page name
 * APMFeatureReturnToAutoMode is registered as the abort method by APMAppSetupEnableOOS.
 * APMFeatureAbortOnBuiltInError also queues it when blockmodeVal is set. Both outcomes hide
 * Returntoautomode and end with Finish enabled.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APMFeatureReturnToAutoMode
    /// </summary>
    public class APMFeatureReturnToAutoMode : MethodPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="APMFeatureReturnToAutoMode"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APMFeatureReturnToAutoMode(ILogger logger)
            : base(logger)
        {
            this._Log = logger;
        }

        /// <summary>
        /// Function Enter 
        /// This method is used for enter to the particular page
        /// </summary>
        public override void Enter()
        {
            //// Checking whether the controller is not null
            if (this.Controller == null)
            {
                return;
            }

            // Next is set and then disabled, which keeps the user on this page until the
            // asynchronous mode change reports back.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ChangeBlockModeStatus blockModeChange = new ChangeBlockModeStatus(this.Controller, this._Log);

            if (blockModeChange != null)
            {
                // The mode change runs on entry, not on Next, using the APM transducer block's
                // target and actual parameter names.
                blockModeChange.ChangeToAutoServiceMode(resultCallback =>
                {
                    // The callback may arrive after the page is gone, so the controller and wizard
                    // are checked again.
                    if ((this.Controller == null) || (this.Wizard == null))
                    {
                        return;
                    }

                    // On failure NotAbleToSetAuto is shown and CancelPage stays hidden; on success
                    // CompletePage is shown instead.
                    if (!resultCallback)
                    {
                        this._Log.Error("ReturnToAutoMode :: Enter : Failed to write APM TB target value");
                        this.HideOrShowControl("Returntoautomode", false);
                        this.HideOrShowControl("NotAbleToSetAuto", true);
                        this.HideOrShowControl("CancelPage", false);
                        this.Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        return;
                    }

                    this.HideOrShowControl("Returntoautomode", false);
                    this.HideOrShowControl("NotAbleToSetAuto", false);
                    this.HideOrShowControl("CompletePage", true);
                    this.Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                    return;
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Function HideOrShowControl
        /// This method is used for showing and hiding the controls 
        /// </summary>
        /// <param name="name">control name</param>
        /// <param name="status">status</param>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = this.Controller.GetControl(name);

            if (control != null)
            {
                // Only StaticTextBlock controls are toggled. A missing name or a control of
                // another type is ignored without logging.
                StaticTextBlock mControl = control as StaticTextBlock;

                if (mControl != null)
                {
                    mControl.Visible = status;
                }
            }
        }
    }
}
