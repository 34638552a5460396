/*
 * On entry, asks ChangeBlockModeStatus to return the block named by the MV target and actual
 * parameter descriptions to Auto, with Next and Back disabled while it runs. The result callback
 * switches which of three text blocks is visible. Returntoautomode is hidden in every outcome. On
 * failure, NotAbleToSetAuto is shown and Next is enabled. On success, CancelPage is shown and the
 * state is set to NextDisabled.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Core;
using SOLRELIO.UI;
using System.Resources;

namespace SOLRELIO.DTM5700FFBL
{
    public class ReturnMVTBToAuto : MethodPage
    {
        #region Private Members
        /// <summary>
        /// Keeps the constructor's logger so it can be handed to ChangeBlockModeStatus.
        /// </summary>
        private ILogger _Logger;
        #endregion Private Members

        #region Constructor
        /// <summary>
        /// Intializes a new instance of the ReturnMVTBToAuto class
        /// </summary>
        public ReturnMVTBToAuto(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Runs the method.
        /// </summary>
        public override void Enter()
        {
            // With no controller nothing is written and the buttons keep their state.
            if (Controller == null)
            {
                return;
            }

            // Two separate state calls: Next and action buttons first, then Back.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.SetActionButtonState(MethodPageButtonState.BackDisabled);

            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeBlockModeStatus != null)
            {
                // The lambda receives the write result. The two trailing arguments are the MV
                // block's target and actual mode parameter names.
                changeBlockModeStatus.ChangeToAutoServiceMode((bool resultCallback) =>
                {
                    if (!resultCallback)
                    {
                        // Logged through the base-class logger, not _Logger.
                        _Log.Error("ReturnMVTBToAuto :: Enter : Failed to write Device TB target value");
                        HideOrShowControl("Returntoautomode", false);
                        HideOrShowControl("NotAbleToSetAuto", true);
                        HideOrShowControl("CancelPage", false);
                        // After a failed write, Next is the way forward from this page.
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                    }
                    else
                    {
                        HideOrShowControl("Returntoautomode", false);
                        HideOrShowControl("NotAbleToSetAuto", false);
                        HideOrShowControl("CancelPage", true);
                        // After a successful write the page shows CancelPage with NextDisabled.
                        Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
                    }
                    return;
                }
                , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBTargetParam).ToString()
                , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MVTBActualParam).ToString());
            }
            else
            {
                // Same layout and button state as the success path.
                HideOrShowControl("Returntoautomode", false);
                HideOrShowControl("NotAbleToSetAuto", false);
                HideOrShowControl("CancelPage", true);
                Wizard.SetActionButtonState(MethodPageButtonState.NextDisabled);
            }
        }

        #endregion Public Methods

        #region private Methods

        /// <summary>
        /// Hide the control condition based.
        /// </summary>
        /// <param name="name">name.</param>
        /// <param name="status">status.</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Has no Controller check of its own; it relies on Enter having confirmed Controller
            // is non-null. Missing controls and non-StaticTextBlock controls are ignored.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock statictextBlock1 = control as StaticTextBlock;
                if (statictextBlock1 != null)
                {
                    statictextBlock1.Visible = status;
                }
            }
        }

        #endregion private Methods
    }
}
