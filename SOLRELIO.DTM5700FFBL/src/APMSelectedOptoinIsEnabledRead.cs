/*
 * Final step of the APM application wizard, run on Next. When the shared "ModeVal" object is
 * present, the block was in auto mode when the flow began. In that case the page hides the
 * parameter layout and shows the auto layout for whichever option button is selected. It then asks
 * ChangeBlockModeStatus to return the APM transducer block to auto mode and queues
 * NotAbleToSetAUTO or MethodCompletePage by the result. Without ModeVal it queues
 * MethodCompletePage at once.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Windows;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    //Name- 5700-FF-APM-Selected-Option-IsEnabled
    /*
    EDD Methods addressed in this class are:
    Method: Selected Option IsEnabled
    Method: Enable Measurement TB-AUTO
     */
    public class APMSelectedOptoinIsEnabledRead : MethodPage
    {
        public APMSelectedOptoinIsEnabledRead(ILogger logger)
            : base(logger)
        {
            _Log = logger;
        }

        public override void Enter()
        {
            // Nothing extra happens on entry; all of this page's work is done in OnNext.
            base.Enter();

        }


        /// <summary>
        /// The null-check returns queue nothing and skip the callback, so the wizard stays on this
        /// page; the other paths queue one page and then call the callback.
        /// </summary>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null || Controller.Device == null)
            {
                _Log.Error("APMSelectedOptoinIsEnabledRead :: OnNext : Verification value is NULL", LogType.ExceptionLog);
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.BackCancel);

            if (Controller == null || Controller.Device == null || Wizard == null)
            {
                _Log.Error("APMSelectedOptoinIsEnabledRead :: OnNext : Verification value is NULL", LogType.ExceptionLog);
                return;
            }


            var ModeVal = Controller.GetObject("ModeVal");
            if (ModeVal != null)
            {
                var objDisable = Controller.GetItem("Disable_btn");
                if (objDisable != null)
                {
                    // Each selected option swaps its own pair of layouts, hiding the parameter
                    // layout and showing the auto layout. The checks are independent, so every
                    // selected button's pair is swapped.
                    if (objDisable.UserValue != null && Convert.ToString(objDisable.UserValue) == "True")
                    {
                        HideOrShowControls("DisableAPMparamsLayouts", false);
                        HideOrShowControls("DisableAutoLayout", true);

                    }
                }

                var objLiqgas = Controller.GetItem("Liquidwitgas_btn");
                if (objLiqgas != null)
                {
                    if (objLiqgas.UserValue != null && Convert.ToString(objLiqgas.UserValue) == "True")
                    {
                        HideOrShowControls("LiquidAPMparamsLayouts", false);
                        HideOrShowControls("LiquidAutoLayout", true);
                    }
                }

                var objNetOil = Controller.GetItem("NetOil_btn");
                if (objNetOil != null)
                {
                    if (objNetOil.UserValue != null && Convert.ToString(objNetOil.UserValue) == "True")
                    {
                        HideOrShowControls("NetOilAPMparamsLayouts", false);
                        HideOrShowControls("NetOilAutoLayout", true);
                    }
                }

                var objGaswith = Controller.GetItem("GaswitLiquid_btn");
                if (objGaswith != null)
                {
                    if (objGaswith.UserValue != null && Convert.ToString(objGaswith.UserValue) == "True")
                    {
                        HideOrShowControls("GasAPMparamsLayouts", false);
                        HideOrShowControls("GasAutoLayout", true);
                    }
                }
                var stepOne = new ChangeBlockModeStatus(Controller, _Log);
                if (stepOne != null)
                {
                    if (Controller == null || Controller.Device == null)
                    {
                        return;
                    }
                    // Both outcomes queue one page and invoke the callback; a false result routes
                    // to NotAbleToSetAUTO instead of completing.
                    stepOne.ChangeToAutoServiceMode((resultCallback) =>
                    {
                        if (!resultCallback)
                        {
                            _Log.Error("APMSelectedOptoinIsEnabledRead::OnNext:Failed to write Measurement TB target value", LogType.ExceptionLog);
                            Wizard.AddMethodPage("NotAbleToSetAUTO");
                            callback();
                            return;
                        }
                        Wizard.AddMethodPage("MethodCompletePage");
                        callback();
                    }, SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBTargetParam).ToString(), SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.APMTBActualParam).ToString());
                }
            }

            else
            {
                Wizard.AddMethodPage("MethodCompletePage");
                callback();
            }
        }

        /// <summary>
        /// Missing controls are ignored without any message.
        /// </summary>
        private void HideOrShowControls(string name, bool status)
        {
            // Unlike the helper in APMFeatureEDReturnToAutoMode, this one sets visibility on a
            // control of any IControl type, not just StaticTextBlock.
            IControl ctrl = Controller.GetControl(name);
            if (ctrl != null)
            {
                IControl itemControl = ctrl;
                if (itemControl != null)
                    itemControl.Visible = status;
            }
        }
    }
}
