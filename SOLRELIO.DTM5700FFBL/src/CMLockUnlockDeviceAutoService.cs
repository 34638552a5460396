using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Puts the block back into automatic mode once the lock change has finished, and then offers
    /// Close.
    /// </summary>
    public class CMLockUnlockDeviceAutoService : MethodPage
    {
        #region Private
        /// <summary>
        /// Instance of the logger
        /// </summary>
        private ILogger _Logger;
        #endregion

        #region  Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="CMLockUnlockDeviceAutoService" /> class
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method</exception>
        public CMLockUnlockDeviceAutoService(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion

        #region Method implementation

        /// <summary>
        /// On Page Load
        /// </summary>
        public override void Enter()
        {
            if (Controller == null || Wizard == null)
            {
                _Log.Error("CMLockUnlockDeviceAutoService::Controller or Wizard is Null", LogType.Application);
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ////Disable the abort method
            Wizard.RemoveAbortMethod("CMLockReturnToAutoModePage");

            ChangeBlockModeStatus changeMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeMode != null)
            {
                // A failed change registers the return-to-auto abort step again and offers
                // Cancel, which runs it.
                changeMode.ChangeToAutoServiceMode(delegate(bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (!resultCallback)
                    {
                        _Log.Error("CMLockUnlockDeviceAutoService::OnNext:Failed to write Device TB target value", LogType.Application);
                        Wizard.AddAbortMethod("CMLockReturnToAutoModePage", true);
                        Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                        return;
                    }

                    HideOrShowControl("Returntoautomode", false);
                    HideOrShowControl("MethodComplete", true);
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBTargetParam).ToString(), Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.CMTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Hides/ Shows the controls
        /// </summary>
        /// <param name="name">name of the control</param>
        /// <param name="status">toggle between hide/show</param>
        private void HideOrShowControl(string name, bool status)
        {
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
        #endregion
    }
}
