using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Client;
using SOLRELIO.Data;
using SOLRELIO.Common;
using SOLRELIO.Util;
using SOLRELIO.Delegates;

namespace SOLRELIO.DTM5700FFBL
{    
    /// <summary>
    /// Methodpage for placing the device to out of service mode.
    /// </summary>
    public class GSVSetupEnableOOS : MethodPage
    {
        /// <summary>
        /// Logger used for the block mode change.
        /// </summary>
        private ILogger _Logger = null;

        /// <summary>
        /// Methodpage for placing the device to out of service mode.
        /// </summary>
        /// <param name="logger"></param>
        public GSVSetupEnableOOS(ILogger logger):base(logger)
        {
            // This logger is handed to the block mode change.
            _Logger = logger;
        }
        /// <summary>
        /// Change the device block mode to OOS mode.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            //To disable the Next button in Method page
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockMode != null)
            {
                changeBlockMode.ChangeToOOSMode(delegate(bool resultCallback)
                {
                    // This callback checks the wizard for null, like the other
                    // pages.
                    if (this.Wizard == null)
                    {
                        return;
                    }
                    if (!resultCallback)
                    {
                        _Log.Error("GSVSetupEnableOOS :: OnNext : Failed to write Measurement TB target value", LogType.FileOnly);
                        // When the block cannot be taken out of service no variables are written.
                        this.Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback.Invoke();
                    }
                    else
                    {
                            // The return-to-auto abort method is registered once the block is out
                            // of service; PlaceInAutoMode removes it by the same name.
                            this.Wizard.AddAbortMethod("ReturnToAutoMode", true);
                            this.Wizard.AddMethodPage("GSVVariablesPage");
                            callback.Invoke();
                    }
                }, DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
            }
        }
    }
}
