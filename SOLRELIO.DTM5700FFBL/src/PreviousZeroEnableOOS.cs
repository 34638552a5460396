/*
 * Takes the measurement transducer block out of service before a previous zero is restored. OnNext
 * passes the block's target and actual parameter names to ChangeBlockModeStatus and waits for the
 * asynchronous result. On failure the next page is NotAbleToSetOOSPage. On success it is
 * PreviousZeroPage, with ReturnToAutoMode registered as the abort page. The wizard callback is
 * called only from that result handler, so navigation waits for the device.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Util;

    public class PreviousZeroEnableOOS : MethodPage
    {
        #region Private Variables

        /// <summary>
        /// This logger is handed to ChangeBlockModeStatus, while logging here goes through the base
        /// class _Log.
        /// </summary>
        ILogger _Logger = null;
        #endregion

        #region Constructor


        /// <summary>
        ///  method to intilaize the class
        /// </summary>
        /// <param name="logger"></param>
        public PreviousZeroEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        #endregion

        #region Public Methods


        public override void OnNext(LoadNextCallback callback)
        {
            // If controller or device is null, do nothing
            if (Controller == null || Controller.Device == null)
            {
                // The callback is not called, so the wizard does not advance when there is no
                // device.
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.AbortMethod);
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockModeStatus != null)
                changeBlockModeStatus.ChangeToOOSMode(delegate(bool resultCallback)
                {
                    // If controller or wizard is null, do nothing
                    if (Controller == null || Wizard == null)
                    {
                        return;
                    }
                    if (!resultCallback)
                    {
                        _Log.Error("PreviousZeroEnableOOS :: OnNext :  Failed to write Device TB target value", LogType.FileOnly);
                        // The abort page is not registered on this path because the block mode was
                        // not changed.
                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                    }
                    else
                    {
                        // This is registered before PreviousZeroPage so that an abort from any
                        // later page runs ReturnToAutoMode. PreviousZeroRestored removes it once
                        // it handles the mode itself.
                        Wizard.AddAbortMethod("ReturnToAutoMode", true);
                        Wizard.AddMethodPage("PreviousZeroPage");
                        callback();
                    }
                }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
        }

        #endregion
    }
}
