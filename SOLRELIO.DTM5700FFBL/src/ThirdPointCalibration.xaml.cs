/*
 * Starts the third-point density calibration. On Next, an invalid hot item clears the queued pages
 * and routes to BadStatusAbortPage. Otherwise the user value of D3 is read and sent online
 * together with D3_DENSITY_CAL = 1 in one write. On success the D3 layout is hidden and the
 * progress layout shown. A thread-pool work item then waits 10 seconds before invoking the wizard
 * callback; this page queues no page of its own on that path. A write error clears the pages and
 * routes to BadStatusAbortPage.
 */
using System;
using SOLRELIO.Util;
using SOLRELIO.Core;
using SOLRELIO.Controls;
using SOLRELIO.Delegates;
using SOLRELIO.Data;
using System.Windows;
using SOLRELIO.Device;
using SOLRELIO.UI;
using System.Threading;
using SOLRELIO.Common;
using System.Windows.Threading;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Interaction logic for ThirdPointCalibration.xaml
    /// </summary>
    /// 
    public class ThirdPointCalibration : MethodPage
    {
        public ThirdPointCalibration(ILogger logger)
            : base(logger)
        {

        }

        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {

            if (Controller == null)
            {
                return;
            }

            bool isValidItemInInvalid = Controller.IsInValidHotItemsExist();
            if (isValidItemInInvalid)
            {
                Wizard.RemoveAllPages();

                if (Wizard == null)
                {
                    _Log.Error("ThirdPointCalibration :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }

                Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            // D3 holds the value the user entered. A missing item or a null user value is logged
            // and ends the step without advancing.
            DataItem item = Controller.GetItem("D3");

            if (item == null || item.UserValue == null)
            {
                _Log.Error("ThirdPointCalibration :: OnNext : item or  item.UserValue is Null.", LogType.FileOnly);
                return;
            }
            // Only Cancel is offered, and the widget is disabled while the write and the 10-second
            // wait run.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            Wizard.IsWidgetEnabled = false;


            ItemValueCollection dataList = new ItemValueCollection();// list the items need to write together		
            // The calibration trigger and the D3 value go in the same request.
            dataList.Add(new ItemValue("D3_DENSITY_CAL", 1));
            dataList.Add(new ItemValue("D3", item.UserValue));

            // Uses OperationMode.Online, unlike the offline writes of the mA output pages.
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, dataList,
          delegate(SOLRELIO.Client.WriteResponse writeresponse)
          {
              // Device is checked here as well, and each null case is logged before the handler
              // returns.
              if (Controller == null || Controller.Device == null || Wizard == null)
              {
                  _Log.Error("ThirdPointCalibration :: OnNext : Controller or  Controller.Device is Null.", LogType.FileOnly);
                  return;
              }
              if (writeresponse == null || writeresponse.ResultCollection == null)
              {
                  _Log.Error("ThirdPointCalibration :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.FileOnly);
                  return;
              }

              if (StatusCode.IsError(writeresponse.Status))
              {
                  _Log.Error("ThirdPointCalibration :: OnNext : Write is Failed , Response code : " + writeresponse.Status.Code, LogType.FileOnly);
                  Wizard.RemoveAllPages();

                  if (Wizard == null)
                  {
                      _Log.Error("ThirdPointCalibration :: OnNext : Wizard is null.", LogType.FileOnly);
                      return;
                  }

                  Wizard.AddMethodPage("BadStatusAbortPage");
                  callback.Invoke();

                  return;

              }

              // Shows progress in place of the D3 entry while the device calibrates.
              HideOrShowControl("D3Layout", false);
              HideOrShowControl("ProgressLayout", true);
              {
                  // The callback is packed into an object array so it can pass through the
                  // WaitCallback state parameter. The wait runs on a pool thread, so the response
                  // handler returns at once.
                  ThreadPool.QueueUserWorkItem(new WaitCallback(ThirdCalib10SecondsDelay), new object[] { callback });

              }

          });
        }
        // To Hide and Show StackLayout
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
        /// <summary>
        /// Runs on a thread-pool thread. It sleeps 10000 ms, unpacks the LoadNextCallback from
        /// element 0 of the state array and invokes it on that same pool thread.
        /// </summary>
        void ThirdCalib10SecondsDelay(Object State)
        {
            Thread.Sleep(10000);
            object[] stateArray = State as object[];

            // A null or empty state array, or a controller or wizard that is null after the wait,
            // logs and skips the callback.
            if (Controller == null || stateArray == null || stateArray.Length <= 0 || Wizard == null)
            {
                _Log.Error("ThirdPointCalibration :: ThirdCalib10SecondsDelay : Controller or array or array.Length is Null", LogType.FileOnly);
                return;
            }

            // An element that is not a LoadNextCallback gives null, and the wizard is then not
            // advanced.
            LoadNextCallback LNCallback = stateArray[0] as LoadNextCallback;

            if (LNCallback != null && Controller != null)
            {
                LNCallback.Invoke();
            }
        }
    }
}
