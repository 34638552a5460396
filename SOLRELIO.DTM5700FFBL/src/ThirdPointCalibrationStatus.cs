/*
 * Shows and finishes the result of the third-point calibration. Enter reads MEA_DEV_FEA_CAL_STATUS
 * and K3 online. A status of "True" shows the failed layout and stores "calibFailed". Otherwise K3
 * is written into the K3Text label, the success layout is shown, and Next is enabled. OnNext then
 * uses the stored objects: after a failure it puts the measurement block out of service; if the
 * block started in AUTO it returns it to auto; otherwise it finishes directly. Each completed path
 * queues a page and invokes the callback.
 */
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.UI;
using SOLRELIO.Common;
using System.Linq;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for ThirdPointCalibrationStatus.xaml
    /// </summary>
    /// 
    public class ThirdPointCalibrationStatus : MethodPage
    {
        /// <summary>
        /// Kept so ChangeBlockModeStatus gets the same logger the base class receives.
        /// </summary>
        ILogger _Logger;
        public ThirdPointCalibrationStatus(ILogger logger)
            : base(logger)
        {
            _Logger = logger;
        }
        public override void Enter()
        {

            if (Controller == null)
            {
                return;
            }
            // Only Cancel is available until the read finishes and switches the button to Next.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            ItemCollection readItems = new ItemCollection();
            readItems.Add(new Item("MEA_DEV_FEA_CAL_STATUS"));
            readItems.Add(new Item("K3"));

            // Both items are read in one online request, and results are picked out by name in the
            // delegate.
            Controller.ReadAsync(new OperationContext() { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, readItems,
               delegate(SOLRELIO.Client.ReadResponse readresponse)
               {
                   if (Controller == null || Wizard == null)
                   {
                       return;
                   }

                   if (readresponse == null || readresponse.ResultCollection == null)
                   {
                       _Log.Error("ThirdPointCalibrationStatus :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                       return;
                   }

                   // A read error is only logged, so the button stays at Cancel and the user can
                   // only cancel.
                   if (StatusCode.IsError(readresponse.Status))
                   {
                       _Log.Error("ThirdPointCalibrationStatus :: Enter : Read is Failed, Response code : " + readresponse.Status.Code, LogType.FileOnly);
                       return;
                   }


                   // Matching by name means the order of results does not matter. A missing entry
                   // gives null.
                   ItemValueResult itemValueResult = readresponse.ResultCollection.Where(RC => RC.Name == "MEA_DEV_FEA_CAL_STATUS").FirstOrDefault();

                   if (itemValueResult == null || itemValueResult.Value == null)
                   {
                       _Log.Error("ThirdPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                       return;
                   }

                   // The status is compared by its string form. Only the exact text "True" counts
                   // as a failure; any other value, such as "False", takes the success path.
                   if (itemValueResult.Value.ToString() == "True")
                   {
                       HideOrShowControl("ProgressLayout", false);
                       HideOrShowControl("CalibrationFailed", true);

                       // OnNext tests this object only for presence; the value 1 is never read.
                       Controller.SetObject("calibFailed", 1);
                   }

                   else
                   {
                       itemValueResult = readresponse.ResultCollection.Where(RC => RC.Name == "K3").FirstOrDefault();
                       if (itemValueResult == null || itemValueResult.Value == null)
                       {
                           _Log.Error("ThirdPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                           return;
                       }
                       // Formats K3 to five decimals when it is numeric, for example 1.2345678
                       // gives "K3 = 1.23457". A value that is not IFormattable uses its ToString
                       // text instead.
                       string strLabel = string.Format("K3 = {0:0.00000}",itemValueResult.Value);

                       if (string.IsNullOrEmpty(strLabel))
                       {
                           _Log.Error("ThirdPointCalibrationStatus :: Enter : string is Null.", LogType.FileOnly);
                           return;
                       }

                       IControl control = Controller.GetControl("K3Text");
                       if (control == null)
                       {
                           _Log.Error("ThirdPointCalibrationStatus :: Enter : Failed to get the control", LogType.FileOnly);
                           return;
                       }

                       // The label is set only if the control is a StaticTextBlock. Otherwise the
                       // label is left unchanged, but the success layout is still shown.
                       StaticTextBlock staticControl = control as StaticTextBlock;

                       if (staticControl != null)
                       {
                           staticControl.SetLabelText(strLabel);
                       }
                       HideOrShowControl("ProgressLayout", false);
                       HideOrShowControl("CalibrationSuccess", true);
                   }
                   // Reached on both the failed and the successful result, so the user can
                   // continue either way.
                   Wizard.SetActionButtonState(MethodPageButtonState.Next);

               });


        }
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            ChangeBlockModeStatus changeStatus = new ChangeBlockModeStatus(Controller, _Logger);

            // "calibFailed" is set by Enter above; "blockmodeVal" is set by the flow page when the
            // block started in AUTO.
            object isFail = Controller.GetObject("calibFailed");
            object blockVal = Controller.GetObject("blockmodeVal");
            // Failure takes precedence: even if the block started in AUTO, a failed calibration
            // puts the block out of service instead of returning it to auto.
            if (isFail != null)//this is for cal failed flow..
            {
                // Removed in both mode-change branches because this page now sets the final mode
                // itself.
                Wizard.RemoveAbortMethod("ReturnToAutoMode");
                if (changeStatus != null)
                {
                    changeStatus.ChangeToOOSMode(delegate(bool resultCallback)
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
                        else // may be a statement failed , so cancelling the method
                        {
                            Wizard.AddMethodPage("CancelPage");
                            callback.Invoke();
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
                    return;
                }
            }

            else if (blockVal != null)
            {
                // Replaces the result layout with the completion layout while the block is
                // returned to auto.
                HideOrShowControl("CalibrationResult", false);
                HideOrShowControl("CalibrationComplete", true);
                Wizard.RemoveAbortMethod("ReturnToAutoMode");
                if (changeStatus != null)
                {
                    changeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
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
                            Wizard.AddMethodPage("NotAbleToSetAutoPage");
                            callback.Invoke();
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());


                }
            }
            else
            {
                // Neither key is set, meaning the calibration passed and the block was not in
                // AUTO, so the method finishes without a mode change.
                Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }

        }
        void HideOrShowControl(string name, bool status)
        {
            // Looks up a named control through the controller and sets its visibility. An unknown
            // name is ignored.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl stackLayout = control;
                if (stackLayout != null)
                {
                    stackLayout.Visible = status;
                }
            }
        }

    }
}
