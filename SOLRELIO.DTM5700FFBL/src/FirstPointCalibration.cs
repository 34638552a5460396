/*
 * Performs the first calibration point. OnNext aborts when hot items are invalid. Otherwise it
 * writes the user's D1 value together with LOW_DENSITY_CAL = 1 in one online write, disabling the
 * widget and leaving only Cancel while the write runs. After a successful write it swaps the D1
 * layout for a progress layout and hands the wizard callback to a thread-pool worker. The worker
 * waits 10 seconds before calling it, so the wizard moves on only after that pause.
 */
using System;
using System.Windows;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Common;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using System.Windows.Threading;
using SOLRELIO.Device;
namespace SOLRELIO.DTM5700FFBL
{
    public class FirstPointCalibration : MethodPage
    {
        public FirstPointCalibration(ILogger logger)
            : base(logger)
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            bool isInvalidHotItemExist = Controller.IsInValidHotItemsExist();

            if (isInvalidHotItemExist == true)
            {               
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("FirstPointCalibration :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback();
                return;
            }
            // D1 must hold a user value; otherwise the page logs the error and stays, with nothing
            // written.
            DataItem item = Controller.GetItem("D1");

            if (item == null || item.UserValue == null)
            {
                _Log.Error("FirstPointCalibration :: OnNext : item or item.UserValue is Null.", LogType.Application);
                return;
            }
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            Wizard.IsWidgetEnabled = false;

            ItemValueCollection value = new ItemValueCollection();
            // D1 and LOW_DENSITY_CAL are sent in the same request rather than as two writes.
            value.Add(new ItemValue("D1", item.UserValue));
            value.Add(new ItemValue("LOW_DENSITY_CAL", 1));

            
            Controller.WriteAsync(new OperationContext
            {
                OperationMode = OperationMode.Online,
                Priority = Core.Priorities.Normal
            }, value, new DeviceWriteCallback((writeresponse) =>
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("FirstPointCalibration :: OnNext : Controller or  Controller.Device is Null.", LogType.Application);
                    return;
                }

                // A missing response is only logged; the wizard callback is never invoked and the
                // page stays with only Cancel available.
                if (writeresponse == null || writeresponse.ResultCollection == null)
                {
                    _Log.Error("FirstPointCalibration :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.Application);
                    return;
                }
               
                if (StatusCode.IsError(writeresponse.Status))
                {
                    _Log.Error("FirstPointCalibration :: OnNext : Write is Failed , Response code : " + writeresponse.Status.Code, LogType.Application);
                    Wizard.RemoveAllPages();
                    if (Wizard == null)
                    {
                        _Log.Error("FirstPointCalibration :: OnNext : Wizard is null.", LogType.Application);
                        return;
                    }
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback();
                    return;
                }
                else
                {
                    HideOrShowControl("D1Layout", false);
                    HideOrShowControl("ProgressLayout", true);
                    {

                                                                            // The callback travels as the first element of an
                                                                            // object array because WaitCallback takes a single
                                                                            // state object. The wait runs on a pool thread, so
                                                                            // the write callback returns at once.
                                                                            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(FirstCalib10SecondsDelay), new object[] { callback });
                                                                        }
                }
                
            }
            ));
        }

        private void HideOrShowControl(string name, bool status)
        {
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl layout = control;
                if (layout != null)
                {
                    layout.Visible = status;
                }
            }
        }

        /// <summary>
        /// Blocks its pool thread for 10000 ms, then unpacks the LoadNextCallback from the state
        /// array and calls it. A controller that has gone away or an empty or non-array state means
        /// no callback, so the wizard does not advance.
        /// </summary>
        private void FirstCalib10SecondsDelay(object State)
        {
            System.Threading.Thread.Sleep(10000);
            object[] args = State as object[];
            if (Controller == null || args == null || args.Length <= 0)
            {
                _Log.Error("FirstPointCalibration :: FirstCalib10SecondsDelay : Controller or array or array.Length is Null", LogType.Application);
                return;
            }

            LoadNextCallback FirstCalib10SecondDelayCB = args[0] as LoadNextCallback;

            if(FirstCalib10SecondDelayCB != null)
                FirstCalib10SecondDelayCB();

        }
    }
}
