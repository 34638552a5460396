/*
 * Abort page that puts the measurement transducer block back into auto mode. Enter stores 1 under
 * the shared "AbortMethod" object and sets the action buttons. It then asks ChangeBlockModeStatus
 * to change the mode, passing the block's target and actual parameter names. The asynchronous
 * result decides what the page shows: on failure, the NotAbleToSetAuto text and the Back button;
 * on success, the CancelPage text and the Finish button. The page is reached from
 * AbortOnBuiltInError, or as the abort page registered by PreviousZeroEnableOOS.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class ReturnToAutoMode : MethodPage
    {
        #region Private Veriables
        // private veriables
        ILogger _Logger = null;
        #endregion

        #region Constructor

        /// <summary>
        /// Initialies the class with the logger
        /// </summary>
        /// <param name="logger"></param>
        public ReturnToAutoMode( ILogger logger)
            : base(logger)
        {
            // Stored for constructing ChangeBlockModeStatus in Enter.
            _Logger = logger;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method would initialize any values when the wizard is entered
        /// </summary>
        public override void Enter()
        {
            // If controller is null, do nothing
            if (Controller == null)
            {
                // With no controller, no state is stored and no buttons are changed.
                return;
            }
            // The abort marker is stored on the controller rather than the page, so it outlives
            // this page object.
            Controller.SetObject("AbortMethod", 1);

            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            Wizard.SetActionButtonState(MethodPageButtonState.AbortMethod);

            // The target and actual parameter names come from the enum descriptions of the
            // measurement transducer block parameters.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
                changeBlockModeStatus.ChangeToAutoServiceMode( delegate(bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }
                    if (!resultCallback)
                    {
                        _Log.Error("ReturnToAutoMode :: Enter : Failed to write Measurement TB target value", LogType.FileOnly);
                        // Failure path: the progress text is hidden, the failure text is shown,
                        // and Back is offered instead of Finish.
                        HideOrShowControl("Returntoautomode", false);
                        HideOrShowControl("NotAbleToSetAuto", true);
                        HideOrShowControl("CancelPage", false);
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                        return;
                    }
                    // Success path: both the progress and failure texts are hidden and the
                    // CancelPage text is shown before Finish is enabled.
                    HideOrShowControl("Returntoautomode", false);
                    HideOrShowControl("NotAbleToSetAuto", false);
                    HideOrShowControl("CancelPage", true);
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
        }

        #endregion

        #region Private Methods


        /// <summary>
        ///  method to hide or show the corresponding statictextblock.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowControl(string name, bool status)
        {
            // Only StaticTextBlock controls change visibility; a missing name or another control
            // type leaves the page unchanged.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock staticBlocktemp = control as StaticTextBlock;
                if (staticBlocktemp != null)
                {
                    staticBlocktemp.Visible = status;
                }
            }
        }
        #endregion
    }
}
