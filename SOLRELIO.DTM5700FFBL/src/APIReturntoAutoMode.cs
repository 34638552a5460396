namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Device;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// Class APIReturnToAutoMode
    /// </summary>
    public class APIReturnToAutoMode : MethodPage
    {
        /// <summary>
        /// The Log
        /// </summary>
        private ILogger _Log;

        /// <summary>
        /// Initializes a new instance of the <see cref="APIReturnToAutoMode"/> class.
        /// </summary>
        /// <param name="logger">The logger instance</param>
        public APIReturnToAutoMode(ILogger logger)
            : base(logger)
        {
            // The base class is given the same logger, so _Log and the inherited logger point at
            // one instance.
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

            if (this.Wizard == null)
            {
                this._Log.Error("APIReturnToAutoMode::OnNext(): Wizard is null.");
                return;
            }

            // Setting Enabled and then Disabled in a row leaves the action button disabled while
            // the block mode write is in flight.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            ChangeBlockModeStatus blockModeChange = new ChangeBlockModeStatus(this.Controller, this._Log);

            if (blockModeChange != null)
            {
                // The result arrives asynchronously; true means the transducer block accepted the
                // return to automatic mode.
                blockModeChange.ChangeToAutoServiceMode(resultCallback =>
                {
                    //// Hide the MethodCancelled button
                    if (!resultCallback)
                    {
                        // On failure the page shows the not-able-to-set message and ends in the
                        // Completed state instead of Finished.
                        this._Log.Error("APIReturnToAutoMode :: Enter : Failed to write API TB target value");
                        this.HideOrShowControls("Returntoautomode", false);
                        this.HideOrShowControls("NotAbleToSetAuto", true);
                        this.HideOrShowControls("MethodCancelled", false);
                        this.Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        return;
                    }

                     // On success the progress text is hidden and the cancelled message is shown,
                     // because this page is reached only after an aborted run.
                     this.HideOrShowControls("Returntoautomode", false);
                     this.HideOrShowControls("NotAbleToSetAuto", false);
                     this.HideOrShowControls("MethodCancelled", true);
                     this.Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                     return;
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.PMTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.PMTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Function HideOrShowControls
        /// This method is used for showing and hiding the controls 
        /// </summary>
        /// <param name="name">control name</param>
        /// <param name="status">status</param>
        private void HideOrShowControls(string name, bool status)
        {
            // Only StaticTextBlock controls are toggled; a missing control or one of another type
            // is silently ignored.
            IControl control = this.Controller.GetControl(name);

            if (control != null)
            {
                StaticTextBlock mControl = control as StaticTextBlock;

                if (mControl != null)
                {
                    mControl.Visible = status;
                }
            }
        }
    }
}
