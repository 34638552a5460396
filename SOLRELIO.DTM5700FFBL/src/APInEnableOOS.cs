/*
 * Puts the block out of service on Next and, on success, continues to table number selection. The
 * mode change receives the PM TB target and actual parameter names, taken from enum descriptions.
 * Success registers APIReturnToAutoMode as the abort method, skipping post-method handling, before
 * queuing APIChooseTabNumPage; failure queues NotAbleToSetOOSPage.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class APInEnableOOS : MethodPage
    {
        ILogger _Logger;

        public APInEnableOOS(ILogger logger) : base(logger)
        {
            _Logger = logger;
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                return;
            }

            if (Wizard == null)
            {
                _Log.Error("APInEnableOOS::OnNext(): Wizard is null.", LogType.FileAndUI);
                return;
            }

            // Next is withdrawn while the asynchronous mode change runs, leaving only Cancel.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeBlockModeStatus != null)
            {

                // This callback drives the wizard from here on; the earlier null checks return
                // without ever calling back.
                changeBlockModeStatus.ChangeToOOSMode(new ChangeBlockModeStatus.ResultCallback((bool resultCallback) =>
                {
                    if (resultCallback == false)
                    {
                        _Log.Error("APInEnableOOS :: OnNext :  Failed to write API TB target value", LogType.FileAndUI);

                        Wizard.AddMethodPage("NotAbleToSetOOSPage");
                        callback();
                        return;
                    }

                    Wizard.AddAbortMethod("APIReturnToAutoMode", isSkipPostMethodHandling: true);

                    Wizard.AddMethodPage("APIChooseTabNumPage");
                    callback();

                }), DeviceBlockConfigParam.PMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.PMTBActualParam.GetEnumDescription().ToString());
            }
        }

    }
}
