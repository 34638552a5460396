/*
 * Two wizard pages handle leaving the APM features method through its abort route.
 * APMFeatureEDReturnToAutoMode asks ChangeBlockModeStatus on entry to put the APM transducer block
 * back into auto mode, then switches which status text is visible by the outcome.
 * APMFeatureEDAbortOnBuiltInError chooses on Next between that return-to-auto page and a plain
 * cancelled page, depending on whether "ModeVal" was stored earlier.
 */
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FFBL
{
    //Name- 5700-FF-APM-Features-ED-Return-To-Auto-Method
    /*
    EDD Methods addressed in this class are:
    Method: APM Features ED Return To Auto Method
    Method: Abort EDD Features ED Return To Auto Method
     */
    public class APMFeatureEDReturnToAutoMode : MethodPage
    {
        public APMFeatureEDReturnToAutoMode(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Failure shows NotAbleToSetAuto and enables Next; success shows MethodCancelled and
        /// leaves the buttons disabled, so only the failure path offers a way forward from this
        /// page.
        /// </summary>
        public override void Enter()
        {
            if (Controller == null)
            {
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.BackCancel);
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

            // The target and actual parameter names passed below are resolved from
            // DeviceBlockConfigParam through EnumUtility.GetEnumDescription.
            var stepOne = new ChangeBlockModeStatus(Controller, _Log);
            if (stepOne != null)
            {
                stepOne.ChangeToAutoServiceMode((resultCallback) =>
                {
                    if (!resultCallback)
                    {
                        _Log.Error("ReturnToAutoMode :: Enter : Failed to write APM TB target value", LogType.ExceptionLog);
                        HideOrShowControls("Returntoautomode", false);
                        HideOrShowControls("NotAbleToSetAuto", true);
                        HideOrShowControls("MethodCancelled", false);
                        Wizard.SetActionButtonState(MethodPageButtonState.Next);
                        return;
                    }
                    HideOrShowControls("Returntoautomode", false);
                    HideOrShowControls("NotAbleToSetAuto", false);
                    HideOrShowControls("MethodCancelled", true);
                    Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
                }, SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
            }
        }

        /// <summary>
        /// Only StaticTextBlock controls are toggled; a missing control or one of another type is
        /// left as it is.
        /// </summary>
        private void HideOrShowControls(string name, bool status)
        {
            IControl ctrl = Controller.GetControl(name);
            if (ctrl != null)
            {
                StaticTextBlock itemControl = ctrl as StaticTextBlock;
                if (itemControl != null)
                    itemControl.Visible = status;
            }
        }
    }

    public class APMFeatureEDAbortOnBuiltInError : MethodPage
    {
        public APMFeatureEDAbortOnBuiltInError(ILogger logger)
            : base(logger)
        {

        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // APMFeatureGetFlow stores ModeVal only when it finds the block in auto mode, so its
            // presence means auto mode has to be restored before the method ends.
            var ModeVal = Controller.GetObject("ModeVal");
            if (ModeVal == null)
            {
                Wizard.AddMethodPage("MethodCancelledPage");
            }
            else
            {
                Wizard.AddMethodPage("APMFeatureEDReturnToAutoMode");
            }
            callback();
        }
    }
}
