/*
 * Sends a user-chosen restart request to the device and waits before moving on. Enter enables the
 * option widgets and Next. OnNext swaps the visible layout, turns the five option buttons into one
 * RestartFlag value, disables the widgets and writes that value to RESTART in an offline write
 * tagged with the controller's session. A failed write queues BadStatusAbortPage and continues at
 * once. A successful one hands the load-next callback to Reset30SecondsDelay on a pool thread,
 * which sleeps before invoking it.
 */
using System;
using SOLRELIO.UI;
using SOLRELIO.Controls;
using SOLRELIO.Util;
using SOLRELIO.Data;
using System.Windows.Threading;
using System.Threading;
using SOLRELIO.Device;
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Delegates;
using SOLRELIO.Common;

namespace SOLRELIO.DTM5700FFBL
{
    /// <summary>
    /// Implements IMethod and provides all functionality and UI for Reset options method page
    /// </summary>
    public class DeviceResetOptionsPage : MethodPage
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceResetOptionsPage"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/>.</param>
        public DeviceResetOptionsPage(ILogger logger)
            : base(logger)
        {
        }
        #endregion
        /// <summary>
        /// The Enter.
        /// </summary>
        public override void Enter()
        {
            Wizard.IsWidgetEnabled = true;
            Wizard.SetActionButtonState(MethodPageButtonState.Next);
        }
        /// <summary>
        /// The OnNext.
        /// </summary>
        /// <param name="callback">The <see cref="LoadNextCallback"/>.</param>
        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
            {
                return;
            }
            // ResetLayout1 is hidden and ResetLayout2 shown before the write starts. This happens
            // whatever the write's later outcome.
            HideOrShowControl("ResetLayout1", false);
            HideOrShowControl("ResetLayout2", true);

            // parse out User Value of Controls
            short valueToBeWritten = (int)RestartFlag.Nothing;

            // The buttons are checked in a fixed order and each match overwrites the value, so the
            // last selected button in the order wins. For example, if btn_Run and btn_Processor
            // both read "True", RestartFlag.Processor is written. With none selected,
            // RestartFlag.Nothing is written.
            DataItem item = null;
            item = Controller.GetItem("btn_Run");
            if (item != null)
            {
                if (item.UserValue != null)
                {
                    if (item.UserValue.ToString() == "True")
                    {
                        valueToBeWritten = (int)RestartFlag.Run;
                    }
                }
            }

            item = Controller.GetItem("btn_Resource");
            if (item != null)
            {
                if (item.UserValue != null)
                {
                    if (item.UserValue.ToString() == "True")
                    {
                        valueToBeWritten = (int)RestartFlag.Resource;
                    }
                }
            }

            item = Controller.GetItem("btn_Defaults");
            if (item != null)
            {
                if (item.UserValue != null)
                {
                    if (item.UserValue.ToString() == "True")
                    {
                        valueToBeWritten = (int)RestartFlag.Defaults;
                    }
                }
            }

            item = Controller.GetItem("btn_Processor");
            if (item != null)
            {
                if (item.UserValue != null)
                {
                    if (item.UserValue.ToString() == "True")
                    {
                        valueToBeWritten = (int)RestartFlag.Processor;
                    }
                }
            }

            item = Controller.GetItem("btn_Restore_Factory_Defaults");
            if (item != null)
            {
                if (item.UserValue != null)
                {
                    if (item.UserValue.ToString() == "True")
                    {
                        valueToBeWritten = (int)RestartFlag.FactoryDefaults;
                    }
                }
            }

            // The widgets stay disabled from here on; this class does not enable them again.
            Wizard.IsWidgetEnabled = false;
            //write the selected option
            // Creating itemvalue collection
            ItemValueCollection restartItem = new ItemValueCollection();
            restartItem.Add(new ItemValue("RESTART", valueToBeWritten));
            // Write the restart option to the device
            Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Offline, SessionID = Controller.SessionID }, restartItem, delegate(WriteResponse writeResponse)
            {
                // A missing controller only logs: no page is added and the callback is not
                // invoked, so the wizard does not advance.
                if (Controller == null)
                {
                     _Log.Error("DeviceResetOptionsPage :: OnNext : Controller is Null.");
                     return;
                }
                
                // A null response or result collection also only logs and returns, leaving the
                // wizard on this page with its widgets disabled.
                if ((null == writeResponse) || (null == writeResponse.ResultCollection))
                {
                      _Log.Error("DeviceResetOptionsPage :: OnNext : writeResponse or writeResponse.ResultCollection is Null.");
                      return;
                }
                
                 if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("DeviceResetOptionsPage :: OnNext : Write is Failed, Write Response status code {0}",writeResponse.Status.Code));
                    // An error status skips the delay. The abort page is queued and the callback
                    // runs straight away, on the write callback's thread.
                    Wizard.AddMethodPage(DTM5700FFBLPages.BadStatusAbortPage.ToString());  
                    callback.Invoke();
                    return;
                 }
                // The wait runs on a pool thread so the UI is not blocked. (A dispatcher of this
                // callback's thread would never run what it is handed.)
                // Delay callback invoke for 10 seconds.
                ThreadPool.QueueUserWorkItem(new WaitCallback(Reset30SecondsDelay), new object[] { callback });
            });
        }

        /// <summary>
        /// Unlike the helpers on the other pages, this one toggles any IControl, not only a
        /// StaticTextBlock. An unknown name is ignored.
        /// </summary>
        private void HideOrShowControl(string name, bool status)
        {
            var control = Controller.GetControl(name);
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
        /// Runs on a thread-pool thread. State is the object[] built in OnNext, and its first
        /// element is the load-next callback.
        /// </summary>
        private void Reset30SecondsDelay(object State)
        {
            // Sleeps 10000 ms, ten seconds, blocking only this pool thread. Controller is checked
            // only after the sleep, so a controller cleared during the wait stops the callback.
            Thread.Sleep(10000);
            object[] array = State as object[];
            if ((Controller == null) || array == null || array.Length <= 0 )
            {
                _Log.Error("DeviceResetOptionsPage :: Reset30SecondsDelay : Controller or array or array.Length is Null");
                return;
            }
            
            // The cast yields null if the element is not a LoadNextCallback, and then nothing is
            // invoked. When it does run, the callback is called from the pool thread, not the
            // thread that ran OnNext.
            LoadNextCallback loadNextCallback = array[0] as LoadNextCallback;
            if ((null != loadNextCallback) && (Controller != null))
            {
                loadNextCallback.Invoke();
            }
        }
    }
}
