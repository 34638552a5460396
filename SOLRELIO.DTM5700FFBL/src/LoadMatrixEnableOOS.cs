using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    /// <see cref="LoadMatrixEnableOOS">
    /// Defines the <see cref=" methods and variables for handling the EnableOOS  in the method"/> class.
    /// </see>
    public class LoadMatrixEnableOOS : MethodPage
    {
        /// <summary>
        /// Instance of the logger
        /// </summary>
        private ILogger _Logger;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LoadMatrixEnableOOS" /> class.
        /// </summary>
        /// <param name="logger">Instance of the logger</param>
        /// <exception cref="ArgumentNullException">This exception is encountered when invalid parameters are passed to the method.</exception>
        public LoadMatrixEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        #endregion

        /// <summary>
        /// Fires when Next action button is used 
        /// </summary>
        /// <param name="callback">The instance of the callback</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            ChangeBlockModeStatus changeMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeMode != null)
            {
                // Target and actual parameter names are passed separately, so the change can be
                // checked against the mode the block actually reports.
                changeMode.ChangeToOOSMode(delegate(bool resultCallback)
                {
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }

                    if (!resultCallback)
                    {
                        _Log.Error("SaveMatrixEnableOOS :: OnNext :  Failed to write Device TB target value", LogType.Application);
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                        return;
                    }

                    // The return-to-auto abort method is registered only after OOS has succeeded,
                    // so an abort never restores a mode that was not changed.
                    Wizard.AddAbortMethod("ReturnDTBToAutoMode", true);
                    Wizard.AddMethodPage("LoadMatrixPage");
                    callback();
                }, Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
            }
        }
    }
}
