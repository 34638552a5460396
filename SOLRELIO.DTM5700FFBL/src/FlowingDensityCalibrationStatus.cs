/*
 * Shows the outcome of a flowing-density calibration and then settles the measurement block mode.
 * Enter reads MEA_DEV_FEA_CAL_STATUS and FD_VALUE in one online read. Its callback either shows
 * CalibrationFailed and stores calibFailed on the Controller, or writes the density into FDValText
 * and shows CalibrationSuccess. OnNext always drops the ReturnToAutoMode abort method first. It
 * then uses calibFailed and the blockmodeVal set by the flow page to force OOS, return to Auto or
 * just finish.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    public class FlowingDensityCalibrationStatus : SOLRELIO.Controls.MethodPage
    {

        /// <summary>
        /// Kept so that OnNext can build ChangeBlockModeStatus with the same logger the base class
        /// receives.
        /// </summary>
        private ILogger _Logger;

        public FlowingDensityCalibrationStatus(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }

        public override void Enter()
        {

            // With no controller the page is left as it is, and no button state is changed.
            if (Controller == null)
            {
                return;
            }

            // Only Cancel is offered while the read is pending.
            Wizard.SetActionButtonState(SOLRELIO.UI.MethodPageButtonState.Cancel);

            // The status and the density come from the same read request.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("MEA_DEV_FEA_CAL_STATUS"));
            items.Add(new Item("FD_VALUE"));

            Controller.ReadAsync(new OperationContext { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, items, readresponse =>
            {

                // Controller or Wizard may be null by the time the callback runs; nothing is
                // touched then.
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                if (readresponse == null || readresponse.ResultCollection == null)
                {
                    _Log.Error("FlowingDensityCalibrationStatus :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }

                // A failed read leaves only Cancel offered.
                if (StatusCode.IsError(readresponse.Status))
                {
                    _Log.Error(string.Format("FlowingDensityCalibrationStatus :: Enter : Read is Failed, Response code : {0}", readresponse.Status.Code));
                    return;
                }

                // FirstOrDefault gives null when the result has no status item, and that is logged
                // like a null value.
                ItemValueResult iResult = readresponse.ResultCollection.Where(RC => RC.Name == "MEA_DEV_FEA_CAL_STATUS").FirstOrDefault();
                if (iResult == null || iResult.Value == null)
                {
                    _Log.Error("FlowingDensityCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                    return;
                }

                // Only a value whose text is exactly "True" takes the failure branch; any other
                // value shows the density.
                if (iResult.Value.ToString() == "True")
                {
                    HideOrShowControl("ProgressLayout", false);
                    HideOrShowControl("CalibrationFailed", true);
                    // OnNext only tests this object for null and never looks at the 1.
                    Controller.SetObject("calibFailed", 1);
                }
                else
                {
                    iResult = readresponse.ResultCollection.Where(RC => RC.Name == "FD_VALUE").FirstOrDefault();
                    if (iResult == null || iResult.Value == null)
                    {
                        _Log.Error("FlowingDensityCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                        return;
                    }
                    // For a numeric value the format keeps five decimals, e.g. 998.2 becomes "FD =
                    // 998.20000 " with a trailing space. A string value is inserted unchanged.
                    string StrVal = string.Format("FD = {0:0.00000} ", iResult.Value);
                    if (string.IsNullOrEmpty(StrVal))
                    {
                        _Log.Error("FlowingDensityCalibrationStatus :: Enter : string is Null.");
                        return;
                    }
                    // A missing FDValText control returns before the success panel is shown,
                    // leaving only Cancel.
                    IControl ctrl = Controller.GetControl("FDValText");
                    if (ctrl == null)
                    {
                        _Log.Error("FlowingDensityCalibrationStatus :: Enter : Failed to get the control");
                        return;
                    }
                    // A control that is not a StaticTextBlock keeps its text, and the success
                    // panel is still shown.
                    StaticTextBlock comboBox = ctrl as StaticTextBlock;
                    if (comboBox != null)
                    {
                        comboBox.SetLabelText(StrVal);
                    }
                    HideOrShowControl("ProgressLayout", false);
                    HideOrShowControl("CalibrationSuccess", true);
                }
                // Next is enabled only on the success or failure paths; an early return above
                // leaves only Cancel.
                Wizard.SetActionButtonState(SOLRELIO.UI.MethodPageButtonState.Next);
            });
        }



        /// <summary>
        /// A stored failure is checked before the stored Auto mode, so a failed run forces OOS
        /// instead of returning to Auto. Each branch that completes adds one page and then invokes
        /// callback.
        /// </summary>
        public override void OnNext(UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Dropped in every branch, including plain completion, before any mode change is made
            // here.
            Wizard.RemoveAbortMethod("ReturnToAutoMode");
            ChangeBlockModeStatus ChngMode = new ChangeBlockModeStatus(Controller, _Logger);
            object CalFailedVal = Controller.GetObject("calibFailed");
            object BlockModeVal = Controller.GetObject("blockmodeVal");

            if (CalFailedVal != null)
            {
                if (ChngMode != null)
                {
                    // resultCallback is true when OOS was set. MethodCompletePage follows on
                    // success and CancelPage on failure.
                    ChngMode.ChangeToOOSMode(resultCallback =>
                    {
                        if (Controller == null)
                        {
                            return;
                        }

                        if (resultCallback)
                        {
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback.Invoke();
                        }
                        else
                        {
                            Wizard.AddMethodPage("CancelPage");
                            callback.Invoke();
                        }
                    },
                    DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(),
                    DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
                }
            }
            else if (BlockModeVal != null)
            {
                // The result panel gives way to the completion panel while the block is returned
                // to Auto.
                HideOrShowControl("CalibrationResult", false);
                HideOrShowControl("CalibrationComplete", true);
                if (ChngMode != null)
                {
                    ChngMode.ChangeToAutoServiceMode(resultCallback =>
                    {
                        if (Controller == null)
                        {
                            return;
                        }

                        if (resultCallback)
                        {
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback.Invoke();
                        }
                        else
                        {
                            // If Auto cannot be restored, NotAbleToSetAutoPage follows instead of
                            // the completion page.
                            Wizard.AddMethodPage("NotAbleToSetAutoPage");
                            callback.Invoke();
                        }
                    },
                    DeviceBlockConfigParam.MeasurementTBTargetParam.GetEnumDescription().ToString(),
                    DeviceBlockConfigParam.MeasurementTBActualParam.GetEnumDescription().ToString());
                }
            }
            else
            {
                // No failure and no stored Auto mode: the block mode is left as it is.
                Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }
        }

        /// <summary>
        /// Unknown control names are ignored. Controller must not be null, so each caller checks it
        /// first.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            IControl ctrl = Controller.GetControl(name);
            if (ctrl != null)
            {
                IControl cntrl1 = ctrl;
                if (cntrl1 != null)
                {
                    cntrl1.Visible = status;
                }
            }
        }
    }
}
