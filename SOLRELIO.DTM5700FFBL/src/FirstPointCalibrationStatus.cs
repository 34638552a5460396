/*
 * Shows the outcome of a first-point calibration and then settles the measurement block mode.
 * Enter reads MEA_DEV_FEA_CAL_STATUS and K1 in one online read. Its callback either shows
 * CalibrationFailed and stores a calibFailed object on the Controller, or writes K1 into the
 * K1Text label and shows CalibrationSuccess. OnNext reads that object and blockmodeVal, the key
 * the flow pages here set when the block starts in Auto, to choose between forcing OOS, returning
 * to Auto or just finishing. Next is enabled only at the end of the read callback, so OnNext
 * follows a completed read.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.FoundationFieldbus;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    public class FirstPointCalibrationStatus : MethodPage
    {
        /// <summary>
        /// Kept so that OnNext can build ChangeBlockModeStatus with the same logger the base class
        /// receives.
        /// </summary>
        private ILogger _Logger;

        public FirstPointCalibrationStatus(ILogger logger)
            :base(logger)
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

            // Only Cancel is offered until the read callback has chosen which panel to show, so the
            // user cannot go on before the result is known.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);

            // Both items go into one request, so the status and the K1 coefficient come from the
            // same read.
            ItemCollection items = new ItemCollection();
            items.Add(new Item("MEA_DEV_FEA_CAL_STATUS"));
            items.Add(new Item("K1"));

            // The read completes later in the callback; if it fails or returns nothing, the method
            // only logs and returns, so only Cancel stays offered.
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
                    _Log.Error("FirstPointCalibrationStatus :: Enter : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }

                if (StatusCode.IsError(readresponse.Status))
                {
                    _Log.Error(string.Format("FirstPointCalibrationStatus :: Enter : Read is Failed, Response code : {0}", readresponse.Status.Code));
                    return;
                }

                // FirstOrDefault gives null when the result has no status item, and that is logged
                // like a null value.
                ItemValueResult iResult = readresponse.ResultCollection.Where(RC => RC.Name == "MEA_DEV_FEA_CAL_STATUS").FirstOrDefault();
                if (iResult == null || iResult.Value == null)
                {
                    _Log.Error("FirstPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                    return;
                }

                // Only a value whose text is exactly "True", as a boolean true prints, takes the
                // failure branch. "False", other text or a number such as 1 all go to the success
                // branch and show K1.
                if (iResult.Value.ToString() == "True")
                {
                    HideOrShowControl("ProgressLayout", false);
                    HideOrShowControl("CalibrationFailed", true);
                    // OnNext only tests this object for null and never looks at the 1.
                    Controller.SetObject("calibFailed", 1);
                }
                else
                {
                    iResult = readresponse.ResultCollection.Where(RC => RC.Name == "K1").FirstOrDefault();
                    if (iResult == null || iResult.Value == null)
                    {
                        _Log.Error("FirstPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.");
                        return;
                    }
                    // For a numeric value the custom format keeps five decimals, e.g. 1.2345678
                    // becomes "K1 = 1.23457 " with a trailing space. A string value is inserted
                    // unchanged, because strings ignore format specifiers.
                    string StrVal = string.Format("K1 = {0:0.00000} ", iResult.Value);
                    if (string.IsNullOrEmpty(StrVal))
                    {
                        _Log.Error("FirstPointCalibrationStatus :: Enter : string is Null.");
                        return;
                    }
                    // A missing K1Text control returns before the success panel is shown, so the
                    // progress layout stays visible with only Cancel.
                    IControl ctrl = Controller.GetControl("K1Text");
                    if (ctrl == null)
                    {
                        _Log.Error("FirstPointCalibrationStatus :: Enter : Failed to get the control");
                        return;
                    }
                    // A control that exists but is not a StaticTextBlock keeps its text, and the
                    // success panel is still shown.
                    StaticTextBlock comboBox = ctrl as StaticTextBlock;
                    if (comboBox != null)
                    {
                        comboBox.SetLabelText(StrVal);
                    }
                    HideOrShowControl("ProgressLayout", false);
                    HideOrShowControl("CalibrationSuccess", true);
                }
                // Reached on both the failure and success branches, after the panels have been
                // swapped.
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });
        }

        /// <summary>
        /// A stored calibration failure is checked before the stored Auto mode, so a failed run
        /// never returns the block to Auto here. Each branch that completes adds exactly one page
        /// and then invokes callback.
        /// </summary>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            ChangeBlockModeStatus ChngMode = new ChangeBlockModeStatus(Controller, _Logger);
            object CalFailedVal = Controller.GetObject("calibFailed");
            object BlockModeVal = Controller.GetObject("blockmodeVal");

            if (CalFailedVal != null)
            {
                // The abort method is dropped in both mode-changing branches before the page sets
                // the block mode itself.
                Wizard.RemoveAbortMethod("ReturnToAutoMode");
                if (ChngMode != null)
                {
                    // The target and actual parameter names come from the measurement TB enum
                    // descriptions. resultCallback is true when the mode change succeeded.
                    ChngMode.ChangeToOOSMode(resultCallback =>
                    {
                        if (Controller == null || Wizard == null)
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
                            // If OOS could not be set, CancelPage follows instead of the
                            // completion page.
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
                Wizard.RemoveAbortMethod("ReturnToAutoMode");
                if (ChngMode != null)
                {
                    ChngMode.ChangeToAutoServiceMode(resultCallback =>
                    {
                        if (Controller == null || Wizard == null)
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
                // No failure and no stored Auto mode: the block mode is left as it is and the
                // method completes.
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
