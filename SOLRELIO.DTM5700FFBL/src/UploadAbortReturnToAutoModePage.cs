/*
 * Wizard page reached when the method is cancelled, which returns the device TB to auto mode if
 * the device is in service mode. Enter reads the stored DeviceMode and, in service mode, starts
 * ChangeBlockModeStatus.ChangeToAutoServiceMode. The callback of that call then shows either the
 * cancelled label with Finish or the failure label with Next. In any other mode the page adds
 * MethodCancelledPage and offers Finish without writing anything.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class UploadAbortReturnToAutoModePage : MethodPage
    {
        #region fields
        ILogger _Logger;
        #endregion
        #region construction
        public UploadAbortReturnToAutoModePage(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion
        #region override
        public override void Enter()
        {
            // Without a controller or wizard, or without a DeviceMode object, the page does
            // nothing, and a value that does not parse as an integer also leaves the page
            // unchanged.
            if (Controller == null || Wizard == null)
                return;

            int _deviceMode;
            object objValue = Controller.GetObject("DeviceMode");
            if (objValue == null)
                return;

            bool _parsed = int.TryParse(objValue.ToString(), out  _deviceMode);
            if (_parsed)
            {
                if (_deviceMode == (int)DeviceMode.Service)
                {
                    // Only Cancel is offered while the mode change is running.
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                    ChangeBlockModeStatus _ChangeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
                    // The abort method registered under this name is removed from the wizard
                    // before the mode change starts.
                    Wizard.RemoveAbortMethod("UploadLicenceReturnToAutoMode");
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
                            // On failure the failure label replaces the other two, and Next lets
                            // the user move on.
                            if (!_blockModeValue)
                            {
                                _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.Application);
                                HideOrShowControl("Returntoautomode", false);
                                HideOrShowControl("MethodCancelled", false);
                                HideOrShowControl("DeviceTB_blk_not_Auto_label_failed", true);
                                Wizard.SetActionButtonState(MethodPageButtonState.Next);
                                return;
                            }
                            HideOrShowControl("DeviceTB_blk_not_Auto_label_failed", false);
                            HideOrShowControl("Returntoautomode", false);
                            HideOrShowControl("MethodCancelled", true);
                            Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                        }
                                , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString()
                                , EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
                    }
                }
                else
                {
                    // No mode change is needed outside service mode, so the wizard goes straight
                    // to the cancelled page.
                    Wizard.AddMethodPage("MethodCancelledPage");
                    Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                }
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
