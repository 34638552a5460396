/*
 * Runs the Next step of a calibration page. It first checks for invalid hot items, then takes the
 * user's D4 value and writes D4_DENSITY_CAL = 1 together with D4 to the device in one online
 * request. On success it hides the D4 layout, shows the progress layout and hands the wizard's
 * load-next callback to a thread-pool thread, which waits ten seconds before invoking it. Invalid
 * items or a write error status instead clear the wizard's pages and queue BadStatusAbortPage. The
 * callback passes from OnNext to the delay method inside an object array.
 */
namespace SOLRELIO.DTM5700FFBL
{
	using System;
	using System.Windows.Forms;
    using SOLRELIO.Util;
    using SOLRELIO.Common;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.Client;
    using SOLRELIO.Core;
    using SOLRELIO.Device;
    using SOLRELIO.DTM;
    using SOLRELIO.Delegates;
    using System.Windows;
    /// <summary>
    /// FourthPointCalibration is used to perform FourthPointCalibration action.
    /// </summary>
    public class FourthPointCalibration : MethodPage
    {

        #region Constructors

        /// <summary>
        /// FourthPointCalibration constructors.
        /// </summary>
        /// <param name="logger"></param>
        public FourthPointCalibration(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {

        }
        #endregion

        #region Methods

        /// <summary>
        /// Called when the "Next" button is pressed.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(
           SOLRELIO.UI.LoadNextCallback callback)
        {
            // Without a controller nothing can be read or written, and the callback is never
            // invoked, so the wizard stays on this page.
            if(this.Controller == null)
            {
                return;
            }

            // Invalid hot items send the flow to the abort page before any device write is
            // attempted.
            bool retVal = this.Controller.IsInValidHotItemsExist();

            if(retVal)
            {
				Wizard.RemoveAllPages();

				if(Wizard == null)
                {
                    _Log.Error("FourthPointCalibration :: OnNext : Wizard is null.", LogType.FileOnly);
                    return;
                }

				Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            // The D4 item supplies the value to write. A missing item or UserValue logs and
            // returns before the buttons are disabled, so the user can correct it and press Next
            // again.
            DataItem dataItem = this.Controller.GetItem("D4");
            if(dataItem == null || dataItem.UserValue == null)
            {
                _Log.Error("FourthPointCalibration :: OnNext : item or  item.UserValue is Null.", LogType.FileOnly);
                return;
            }
            // Buttons and widgets are not re-enabled anywhere in this class. After this point the
            // only way forward is the callback invoked from the write handler or the delay thread.
            Wizard.SetActionButtonState(MethodPageButtonState.Disabled); // disable next and finish buttons
            Wizard.IsWidgetEnabled = false; // Disable Help and Abort controls
            ItemValueCollection itemValues = new ItemValueCollection();
            // The flag and the D4 value go in the same write request, so the device receives both
            // together.
            itemValues.Add(new ItemValue("D4_DENSITY_CAL", 1));
            itemValues.Add(new ItemValue("D4", dataItem.UserValue));

            // Each guard in this handler returns without invoking the callback. The buttons
            // disabled above then stay disabled.
            this.Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, itemValues, delegate(WriteResponse writeresponse)
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("FourthPointCalibration :: OnNext : Controller or  Controller.Device is Null.", LogType.FileOnly);
                    return;
                }
                if(writeresponse == null || writeresponse.ResultCollection == null)
                {
                    _Log.Error("FourthPointCalibration :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // A write error takes the same route as invalid hot items: clear the pages, queue
                // BadStatusAbortPage and advance.
                if (StatusCode.IsError(writeresponse.Status))
                {
                    _Log.Error(string.Format("FourthPointCalibration :: OnNext : Write is Failed , Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);
					Wizard.RemoveAllPages();

					if(Wizard == null)
                    {
						_Log.Error("FourthPointCalibration :: OnNext : Wizard is null.", LogType.FileOnly);
                        return;
                    }

					Wizard.AddMethodPage("BadStatusAbortPage");
                    callback.Invoke();
					return;
				}

				// The progress layout replaces the entry layout for the duration of the wait.
				HideOrShowControl("D4Layout", false);
				HideOrShowControl("ProgressLayout", true);

                {
                        // The wait runs on a thread-pool thread so the response handler returns at
                        // once. The callback is boxed as element 0 of the state array, which
                        // FourthCalib10SecondsDelay unpacks.
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(FourthCalib10SecondsDelay),
                                                                       new object[] { callback });
                    }
			
            });
        }

		/// <summary>
        /// Hide or show control
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowControl(string name, bool status)
        {
            // An unknown control name is ignored silently.
            IControl control = this.Controller.GetControl(name);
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
        /// Thread sleep for 10 sec to get the compensated D4
        /// </summary>
        /// <param name="State"></param>
		private void FourthCalib10SecondsDelay(object State)
		{		
			// A fixed 10000 ms (10 s) wait before the next page is loaded.
			System.Threading.Thread.Sleep(10000);

			object[] args = State as object[];

			// Controller and Wizard are checked only after the sleep, because they may have
			// changed during the wait.
			if(Controller == null || args == null || args.Length <= 0 || Wizard == null)
			{
				_Log.Error("FourthPointCalibration :: FourthCalib10SecondsDelay : Controller or array or array.Length is Null", LogType.FileOnly);
				return;
			}

			// The as cast gives null if element 0 is not a LoadNextCallback. In that case nothing
			// is invoked and the wizard does not advance.
			SOLRELIO.UI.LoadNextCallback callback = args[0] as SOLRELIO.UI.LoadNextCallback;

			if(callback != null && this.Controller != null)
			{
				callback.Invoke();
			}
		}
        #endregion
    }	
}
