/*
 * Ends the previous-zero method after the restore succeeded. Enter only sets the Back button
 * state. OnNext reads the shared "blockmodeVal" object. When it is absent, the block mode was
 * never changed and the wizard goes straight to MethodCompletePage. When it is present, the page
 * swaps its displayed texts, drops the ReturnToAutoMode abort page, and asks ChangeBlockModeStatus
 * to return the measurement transducer block to auto. The result then leads to MethodCompletePage
 * or NotAbleToSetAutoPage.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class PreviousZeroRestored : MethodPage
    {
        #region Private Variables
        /// <summary>
        /// The logger is kept only to construct ChangeBlockModeStatus in OnNext.
        /// </summary>
        ILogger _Logger = null;
        #endregion

        #region Constructor

        /// <summary>
        ///  method to intilaize bleanket class
        /// </summary>
        /// <param name="logger"></param>
        public PreviousZeroRestored(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion

        #region Public Methods

        public override void Enter()
        {
            Wizard.SetActionButtonState(MethodPageButtonState.Back);
        }

        public override void OnNext(LoadNextCallback callback)
        {
            // if controller is null no actions to do
            if (Controller == null)
            {
                return;
            }
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            object blockModeObject = Controller.GetObject("blockmodeVal");
            // Null means PreviousZeroFlow found the block outside auto mode, so there is nothing
            // to restore.
            if (blockModeObject == null)
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
            }
            else
            {
                // The texts are swapped before the asynchronous mode change starts, so the
                // return-to-auto message shows while it runs.
                HideOrShowControl("RestoreComplete", false);
                HideOrShowControl("Returntoautomode", true);
                // The abort page is removed because this page now returns the block to auto
                // itself.
                Wizard.RemoveAbortMethod("ReturnToAutoMode");
                if (changeBlockModeStatus != null)
                {
                    changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                    {
                        // If controller is null, do nothing
                        if (Controller == null || Wizard == null)
                        {
                            return;
                        }
                        if (resultCallback)
                        {
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback();
                        }
                        else
                        {
                            // The method still ends, but on a page reporting that auto mode could
                            // not be set.
                            Wizard.AddMethodPage("NotAbleToSetAutoPage");
                            callback();
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                    EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
                }

            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Changes visibility only when the named control exists and is a StaticTextBlock; unknown
        /// names and other control types are ignored. Controller must be non-null, which OnNext
        /// checks first.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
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
