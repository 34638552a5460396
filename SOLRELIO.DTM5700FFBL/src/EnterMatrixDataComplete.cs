/*
 * Finishes the matrix-data entry method and, when needed, puts the block named by the CMTB target
 * and actual parameters back into automatic mode. A "blockmodeVal" object on the controller marks
 * that the block was in AUTO when the method started. Without it the method goes straight to the
 * completion page. With it, the page swaps its status texts, drops the abort step that returns the
 * block to automatic mode, and asks ChangeBlockModeStatus to restore automatic mode. It then picks
 * the completion page or the failure page from the result.
 */
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Device;
namespace SOLRELIO.DTM5700FFBL
{
    public class EnterMatrixDataComplete : MethodPage
    {
        private ILogger _Logger;
        public EnterMatrixDataComplete(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            ChangeBlockModeStatus changeBlockMode = new ChangeBlockModeStatus(Controller, _Logger);

            object TBStatus = Controller.GetObject("blockmodeVal");

            if (TBStatus == null)
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
                return;
            }
            HideOrShowControl("ParametersUpdated", false);
            HideOrShowControl("Returntoautomode", true);
            // The abort step registered when the block went out of service is removed here,
            // because this page performs the return to automatic mode itself.
            Wizard.RemoveAbortMethod("ReturnEnterMatrixDataCMToAutoMode");
            if (changeBlockMode != null)
            {
                changeBlockMode.ChangeToAutoServiceMode((resultCallback) =>
                                {
                                    // If the page was torn down while the mode change ran, the
                                    // result is dropped and no page is queued.
                                    if (Controller == null || Wizard == null)
                                    {
                                        return;
                                    }
                                    if (resultCallback == true)
                                    {
                                        Wizard.AddMethodPage("MethodCompletePage");
                                        callback();
                                        return;
                                    }
                                    else
                                    {
                                        Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                        callback();
                                        return;
                                    }
                                }, DeviceBlockConfigParam.CMTBTargetParam.GetEnumDescription().ToString(), DeviceBlockConfigParam.CMTBActualParam.GetEnumDescription().ToString());
            }
        }
        /// <summary>
        /// Only StaticTextBlock controls are toggled; a missing control or one of another type is
        /// left unchanged.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock Text = control as StaticTextBlock;
                if (Text != null)
                {
                    Text.Visible = status;
                }
            }
        }
    }
}
