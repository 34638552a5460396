/*
 * Starts a flowing-density calibration from the value the user entered. OnNext first routes to
 * BadStatusAbortPage if the controller reports invalid hot items. Otherwise it writes
 * FLOWING_DENSITY_CAL = 1 together with FD_VALUE in one online write. After a successful write it
 * swaps the entry layout for the progress layout and gives the callback to a thread-pool work item
 * that waits 10 seconds before advancing the wizard. From the write onwards the buttons and widget
 * are disabled, and nothing here enables them again.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.UI;
using System;

namespace SOLRELIO.DTM5700FFBL
{
    public class FlowingDensityCalibration : SOLRELIO.Controls.MethodPage
    {
        public FlowingDensityCalibration(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }

            // Checked before anything is written, so a device in bad status never starts the
            // calibration.
            bool invalidItemsFound = Controller.IsInValidHotItemsExist();
            if (invalidItemsFound)
            {
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("FlowingDensityCalibration :: OnNext : Wizard is null.");
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            DataItem itemFluid = Controller.GetItem("FD_VALUE");
            // Without a user value the method returns before anything is disabled, so the user can
            // correct the entry and press Next again.
            if (itemFluid == null || itemFluid.UserValue == null)
            {
                _Log.Error("FlowingDensityCalibration :: OnNext : item or  item.UserValue is Null.");
                return;
            }

            // Disabled before the write, so Next cannot be pressed again while the write or the
            // wait is running.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
            Wizard.IsWidgetEnabled = false;

            ItemValueCollection items = new ItemValueCollection();
            // The trigger and the density it should use are written in the same request.
            items.Add(new ItemValue("FLOWING_DENSITY_CAL", 1));
            items.Add(new ItemValue("FD_VALUE", itemFluid.UserValue));

            Controller.WriteAsync(new OperationContext { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, items, writeresponse =>
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("FlowingDensityCalibration :: OnNext : Controller or  Controller.Device is Null.");
                    return;
                }

                // On a null response the page stays disabled and the wizard does not advance.
                if (writeresponse == null || writeresponse.ResultCollection == null)
                {
                    _Log.Error("FlowingDensityCalibration :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.");
                    return;
                }

                if (StatusCode.IsError(writeresponse.Status))
                {
                    _Log.Error(string.Format("FlowingDensityCalibration :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code));
                    // A failed write clears the remaining pages and routes to BadStatusAbortPage.
                    Wizard.RemoveAllPages();
                    if (Wizard == null)
                    {
                        _Log.Error("FlowingDensityCalibration :: OnNext : Wizard is null.");
                        return;
                    }
                    Wizard.AddMethodPage("BadStatusAbortPage");
                    callback.Invoke();
                    return;
                }

                HideOrShowControl("FDLayout", false);
                HideOrShowControl("ProgressLayout", true);
                {
                    // The wait runs on a pool thread, so the WriteAsync callback returns at once.
                    // The LoadNextCallback travels as the only element of an object array.
                    System.Threading.ThreadPool.QueueUserWorkItem(FlowDenCalib10SecondsDelay, new object[] { callback });
                }
            });
        }

        private void HideOrShowControl(string name, bool status)
        {
            IControl ctrl = Controller.GetControl(name);
            if (ctrl != null)
            {
                IControl ctrl1 = ctrl;
                if (ctrl1 != null)
                {
                    ctrl1.Visible = status;
                }
            }
        }

        /// <summary>
        /// Sleeps 10000 ms (10 seconds), then invokes the callback on the pool thread. If
        /// Controller has become null or the state is not a non-empty array, it logs and the wizard
        /// is not advanced.
        /// </summary>
        private void FlowDenCalib10SecondsDelay(object State)
        {
            System.Threading.Thread.Sleep(10000);
            object[] dataObj = State as object[];
            if (Controller == null || dataObj == null || dataObj.Length <= 0)
            {
                _Log.Error("FlowingDensityCalibration :: FlowDenCalib10SecondsDelay : Controller or array or array.Length is Null");
                return;
            }

            SOLRELIO.UI.LoadNextCallback callback = dataObj[0] as SOLRELIO.UI.LoadNextCallback;
            if (callback != null && Controller != null)
            {
                callback.Invoke();
            }
        }
    }
}
