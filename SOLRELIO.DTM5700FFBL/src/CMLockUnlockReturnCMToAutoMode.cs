/*
 * Reads the shared blockmodeVal controller object when the page is entered. When that object
 * equals DTM5700FFConstants.ModeAuto, it asks ChangeBlockModeStatus to switch the block addressed
 * by the CMTBTargetParam and CMTBActualParam descriptions to auto service mode. It then reports
 * the outcome by toggling the Returntoautomode, MethodCancelled and NotAbleToSetAuto texts and
 * offering Finish. Any other parsed mode queues CancelPage and offers Finish without writing to
 * the device.
 */
#region Using Directives
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
#endregion

namespace SOLRELIO.DTM5700FFBL
{
    /// <see cref="CMLockUnlockReturnCMToAutoMode">
    /// Defines the <see cref="methods and variables for handling of CancelPage"/> class.
    /// </see>
    public class CMLockUnlockReturnCMToAutoMode : MethodPage
    {
        /// <summary>
        /// Instance of the logger
        /// </summary>
        private ILogger _Logger;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CMLockUnlockReturnCMToAutoMode" /> class
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method</exception>
        public CMLockUnlockReturnCMToAutoMode(ILogger logger)
            : base(logger)
        {
            _Logger = logger;  
        }
        #endregion

        /// <summary>
        /// On Page Load
        /// </summary>
        public override void Enter()
        {
            // Without a controller or wizard the failure is logged and no button state is set.
            if (Controller == null || Wizard == null)
            {
                _Log.Error("CMLockUnlockReturnCMToAutoMode::Controller is Null", LogType.Application);
                return;
            }

            // A missing mode is logged and the page stays as entered, with no button state set
            // here.
            object deviceModeObj = Controller.GetObject("blockmodeVal");
            if (deviceModeObj == null)
            {
                _Log.Error("CMLockUnlockReturnCMToAutoMode :: deviceModeObj is Null", LogType.Application);
                return;
            }

            int deviceModeValue;
            // The stored mode is parsed from its string form; text that is not an integer leaves
            // the page without any change.
            bool success = Int32.TryParse(deviceModeObj.ToString(), out deviceModeValue);
            if (success)
            {
                if (deviceModeValue == DTM5700FFConstants.ModeAuto)
                {
                    // The action button stays disabled while the asynchronous mode change runs, so
                    // the user cannot leave the page mid-change.
                    Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

                    Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

                    ChangeBlockModeStatus changeMode = new ChangeBlockModeStatus(Controller, _Logger);
                    if (changeMode != null)
                    {
                        // The two strings give the target and actual parameter names that
                        // ChangeBlockModeStatus uses, and resultCallback reports whether the
                        // change succeeded.
                        changeMode.ChangeToAutoServiceMode(delegate(bool resultCallback)
                        {
                            if (Controller == null || Wizard == null)
                            {
                                _Log.Error("CMLockUnlockReturnCMToAutoMode::Controller is Null", LogType.Application);
                                return;
                            }

                            // On failure the user still gets Finish, but with NotAbleToSetAuto
                            // shown in place of MethodCancelled.
                            if (!resultCallback)
                            {
                                _Log.Error("CMLockUnlockReturnCMToAutoMode::OnNext:Failed to write Device TB target value", LogType.Application);
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", false);
                                HideOrShowControl("NotAbleToSetAuto", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                                return;
                            }

                            // On success NotAbleToSetAuto is hidden explicitly, so only the
                            // MethodCancelled text remains visible.
                            HideOrShowControl("NotAbleToSetAuto", false);
                            HideOrShowControl("Returntoautomode", false);
                            HideOrShowControl("MethodCancelled", true);
                            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBTargetParam).ToString(), Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBActualParam).ToString());
                    }
                }
                else
                {
                    // Outside auto mode nothing is written to the device; CancelPage is queued and
                    // Finish is offered.
                    Wizard.AddMethodPage("CancelPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
            }
        }

        /// <summary>
        /// Hides/ Shows the controls
        /// </summary>
        /// <param name="name">name of the control</param>
        /// <param name="status">toggle between hide/show</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Only StaticTextBlock controls are toggled; an unknown name or any other control type
            // is ignored.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock textBlockCntrl = control as StaticTextBlock;

                if (textBlockCntrl != null)
                {
                    textBlockCntrl.Visible = status;
                }
            }
        }
    }
}
