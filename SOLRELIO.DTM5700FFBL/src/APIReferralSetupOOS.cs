/*
 * Switches the block to out-of-service mode when Next is pressed, then continues to table number
 * selection. ChangeToOOSMode receives the PM TB target and actual parameter names, taken from enum
 * descriptions, and its result decides the next page. On success an abort method is registered
 * before the next page is queued, so a later abort runs APIReturnToAutoMode.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
namespace SOLRELIO.DTM5700FFBL
{
    public class APIReferralSetupOOS : MethodPage
    {
        ILogger _Logger;
        public APIReferralSetupOOS(ILogger logger):base(logger)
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
                _Log.Error("APIReferralSetupOOS::OnNext(): Wizard is null.", LogType.FileAndUI);
                return;
            }

            // Only Cancel is offered while the mode change is in progress.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            if (changeBlockModeStatus != null)
            {

                changeBlockModeStatus.ChangeToOOSMode(new ChangeBlockModeStatus.ResultCallback((bool resultCallback) =>
                {
                    if (resultCallback == false)
                    {
                        _Log.Error("APIReferralSetupOOS :: OnNext :  Failed to write API TB target value", LogType.FileAndUI);

                        // The failure path registers no abort method.
                        Wizard.AddMethodPage("NotAbleToSetOOS");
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
