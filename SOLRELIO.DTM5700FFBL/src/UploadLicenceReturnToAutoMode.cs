/*
 * Wizard page that ends the licence upload by returning the device TB to auto mode when the device
 * is in service mode. Enter reads the stored DeviceMode and, in service mode, runs
 * ChangeBlockModeStatus.ChangeToAutoServiceMode, whose callback shows either MethodComplete with
 * Finish or the failure label with Next. In any other mode the complete state is shown at once.
 * Labels are switched through HideOrShowControl, which touches only StaticTextBlock controls.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    public class UploadLicenceReturnToAutoMode : MethodPage
    {
        #region fields
        ILogger _Logger;
        #endregion
        #region construction
        public UploadLicenceReturnToAutoMode(ILogger logger)
            : base(logger)
        {
            _Logger = logger ;
        }
        #endregion
        #region override
        public override void Enter()
        {
            if (Controller == null || Wizard == null)
                return;

            int _deviceMode;
            object objValue = Controller.GetObject("DeviceMode");
            if (objValue == null)
                return;

            // The parse result is ignored: a value that does not parse leaves _deviceMode at 0,
            // which then goes through the same comparison with Service.
            int.TryParse(objValue.ToString(), out  _deviceMode);

            if (_deviceMode == (int)DeviceMode.Service)
            {
                // Only Cancel is offered while the mode change is running.
                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                ChangeBlockModeStatus _ChangeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);

                if (_ChangeBlockModeStatus != null)
                {
                    // The callback receives true when the TB target write succeeded, and the
                    // target and actual parameter names come from the enum descriptions.
                    _ChangeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool _blockModeValue)
                    {
                        // The wizard or controller may have been cleared by the time the
                        // asynchronous write returns.
                        if (Wizard == null || Controller == null)
                            return;
                        // On failure the failure label is shown in place of MethodComplete, and
                        // Next stays available.
                        if (!_blockModeValue)
                        {
                            _Log.Error("UploadLicenceReturnToAutoModePage::Enter:Failed to write Device TB target value", LogType.Application);
                            HideOrShowControl("Returntoautomode", false);
                            HideOrShowControl("MethodComplete", false);
                            HideOrShowControl("TB_blk_not_Auto_label_Failed", true);
                            Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            return;
                        }
                        HideOrShowControl("Returntoautomode", false);
                        HideOrShowControl("TB_blk_not_Auto_label_Failed", false);
                        HideOrShowControl("MethodComplete", true);
                        Wizard.SetActionButtonState(MethodPageButtonState.Finish);

                    }
                            , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString()
                            , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                }
            }
            else
            {
                // Outside service mode no write is made, and the page shows the same completed
                // state as a successful mode change.
                HideOrShowControl("Returntoautomode", false);
                HideOrShowControl("TB_blk_not_Auto_label_Failed", false);
                HideOrShowControl("MethodComplete", true);
                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                return;
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// Only StaticTextBlock controls are toggled, and a missing name or any other control type
        /// is ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl iControlValue = Controller.GetControl(name);
            if (iControlValue != null)
            {
                StaticTextBlock StaticTextBlockCounter = iControlValue as StaticTextBlock;
                if (StaticTextBlockCounter != null)
                {
                    StaticTextBlockCounter.Visible = status;
                }

            }
        }
        #endregion
    }
}
