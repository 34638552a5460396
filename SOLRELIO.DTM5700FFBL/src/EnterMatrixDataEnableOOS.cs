/*
 * Takes the block named by the CMTB target and actual parameters out of service before matrix data
 * is entered. On success it registers the return-to-automatic page as the wizard's abort method
 * and queues the data-loading page. On failure it logs the error and queues the page reporting
 * that out-of-service could not be set.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Device;
namespace SOLRELIO.DTM5700FFBL
{
    public class EnterMatrixDataEnableOOS : MethodPage
    {
        private ILogger _Logger;
        public EnterMatrixDataEnableOOS(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }
            // Only Cancel is offered while the asynchronous mode change runs.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);
            if (changeBlockMode != null)
            {
                changeBlockMode.ChangeToOOSMode((resultCallback) =>
                      {
                          if (Controller == null || Wizard == null)
                          {
                              return;
                          }
                          if (resultCallback == false)
                          {
                              _Log.Error("ResetMatrixDataEnableOOS :: OnNext :  Failed to write Device TB target value", LogType.FileOnly);
                              Wizard.AddMethodPage("NotAbleToSetOOSPage");
                              callback();
                              return;
                          }
                          else
                          {
                              // The abort method is registered only after the mode change
                              // succeeds; before then there is no changed mode to restore.
                              Wizard.AddAbortMethod("ReturnEnterMatrixDataCMToAutoMode", true);
                              Wizard.AddMethodPage("LoadMatrixDataPage");
                              callback();
                              return;
                          }
                      }, DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
        }
    }
}
