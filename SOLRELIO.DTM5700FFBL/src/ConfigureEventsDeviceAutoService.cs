namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    /// <summary>
    /// ConfigureEventsDeviceAutoService Class
    /// </summary>
    public class ConfigureEventsDeviceAutoService : MethodPage
    {
        /// <summary>
        /// Defines ConfigureEventsDeviceAutoService call back variable
        /// </summary>
        private LoadNextCallback _CallBack;

        /// <summary>
        /// Defines ConfigureEventsDeviceAutoService logger
        /// </summary>
        private ILogger _Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureEventsDeviceAutoService"/> class.
        /// ConfigureEventsDeviceAutoService constructor
        /// </summary>
        /// <param name="logger">Logger object</param>
        public ConfigureEventsDeviceAutoService(ILogger logger)
            : base(logger)
        {
            this._Logger = logger;
        }

        /// <summary>
        /// Method called when Page is Entered
        /// </summary>
        public override void Enter()
        {
            if (this.Controller == null || this.Wizard == null)
            {
                _Log.Error("ConfigureEventsDeviceAutoService::Controller or Wizard is Null", LogType.Application);
                return;
            }

            // OK is disabled until the mode change reports success.
            this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // The return-to-auto abort step is removed before the mode change, so it cannot run as
            // well as this page; a failed change registers it again.
            this.Wizard.RemoveAbortMethod("ConfigureEventsReturnToAutoModePage");
            ChangeBlockModeStatus _ChangeBlockModeStatus = new ChangeBlockModeStatus(this.Controller, this._Logger);
            // The transducer block's target and actual parameter names are passed as enum
            // descriptions.
            _ChangeBlockModeStatus.ChangeToAutoServiceMode(
                (bool resultCallback) =>
                    {
                        if (this.Controller == null || this.Wizard == null)
                        {
                            return;
                        }

                        // On failure the page keeps the in-service text and OK stays disabled; the
                        // return-to-auto abort step is registered again and Cancel offered, so
                        // Cancel tries the return to Auto once more.
                        if (!resultCallback)
                        {
                            _Log.Error("ChangeBlockModeStatus::OnNext:Failed to write Device TB target value", LogType.Application);
                            this.Wizard.AddAbortMethod("ConfigureEventsReturnToAutoModePage", true);
                            this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
                            return;
                        }

                        this.HideOrShowControl("ConfigureEventsDeviceAutoService_inServiceMode", false);
                        this.HideOrShowControl("ConfigureEventsDeviceAutoServiceFinished", true);
                        this.Wizard.SetActionButtonState(MethodPageButtonState.Finish);
                    },
                EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(),
                EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
        }

        /// <summary>
        /// Controls the Visiblity of Controls
        /// </summary>
        /// <param name="name">Name of the control which is needed to hide or show</param>
        /// <param name="status">define that control is displayed or not</param>
        private void HideOrShowControl(string name, bool status)
        {
            IControl currentControl = this.Controller.GetControl(name);
            if (null != currentControl)
            {
                // Only StaticTextBlock controls are toggled here; other control types are left
                // unchanged.
                var textblock = currentControl as StaticTextBlock;
                if (null != textblock)
                {
                    textblock.Visible = status;
                }
            }
        }
    }
}
