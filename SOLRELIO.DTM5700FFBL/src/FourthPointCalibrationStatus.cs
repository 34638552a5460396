/*
 * Shows the outcome of the calibration and then ends the method with the right block mode. Enter
 * reads MEA_DEV_FEA_CAL_STATUS and K4 in one online read. A status of "True" shows the failure
 * layout and stores calibFailed in the controller's object store. Any other status formats K4 into
 * the K4Text control and shows the success layout. OnNext then reads calibFailed and blockmodeVal,
 * the key GSVSetupFlow stores when the measurement block was Auto. It uses them to switch the
 * block to OOS, return it to Auto, or finish directly. Enter must complete its read before OnNext
 * for calibFailed to reflect this run.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System.Data;
    using System.Linq;
    using System.Drawing;
    using System.Windows.Forms;
    using SOLRELIO.Util;
    using SOLRELIO.Client;
    using SOLRELIO.Common;
    using SOLRELIO.Core;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Data;
    using SOLRELIO.DTM;
    using SOLRELIO.Delegates;
    using System.Windows;

    /// <summary>
    /// Start Fourth Point Calibration method
    /// </summary>
    public class FourthPointCalibrationStatus : MethodPage
    {
		/// <summary>
		/// Kept so it can be passed to ChangeBlockModeStatus in OnNext.
		/// </summary>
		private SOLRELIO.Util.ILogger _Logger;

        public FourthPointCalibrationStatus(SOLRELIO.Util.ILogger logger) : base(logger)
        {
			_Logger = logger;
        }

        /// <summary>
        /// Called once when the page is entered.
        /// </summary>
        public override void Enter()
        {
            if (this.Controller == null)
            {
                return;
            }

			// While the read is in progress, only Cancel is offered.
			Wizard.SetActionButtonState(MethodPageButtonState.Cancel); // disable next and finish buttons

			ItemCollection items = new ItemCollection();
			items.Add(new Item("MEA_DEV_FEA_CAL_STATUS"));
			items.Add(new Item("K4"));

            // Both items come back in one ResultCollection, and the handler picks each one out by
            // name.
            this.Controller.ReadAsync(new OperationContext() { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, items, delegate(ReadResponse readresponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                if (readresponse == null || readresponse.ResultCollection == null)
                {
                    _Log.Error("FourthPointCalibrationStatus :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                if (StatusCode.IsError(readresponse.Status))
                {
                    _Log.Error(string.Format("FourthPointCalibrationStatus :: Enter : Read is Failed, Response code : {0}", readresponse.Status.Code), LogType.FileOnly);
                    return;
                }
				// FirstOrDefault yields null when the device returned no entry of that name. This
				// is caught by the check below.
				ItemValueResult itemValueResult = readresponse.ResultCollection.Where(RC => RC.Name == "MEA_DEV_FEA_CAL_STATUS").FirstOrDefault();
				if (itemValueResult == null || itemValueResult.Value == null)
				{
					_Log.Error("FourthPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
					return;
				}


				// The value is compared as text. A boolean true prints as "True", while "False" or
				// any other value is treated as success.
				if (itemValueResult.Value.ToString() == "True") // Calibration Failed
				{
					HideOrShowControl("ProgressLayout", false);
					HideOrShowControl("CalibrationFailed", true);
					// OnNext only tests whether calibFailed is non-null. The value 1 itself is
					// never read.
					this.Controller.SetObject("calibFailed", 1);
				}
				else
				{
					itemValueResult = readresponse.ResultCollection.Where(RC => RC.Name == "K4").FirstOrDefault();
					if (itemValueResult == null || itemValueResult.Value == null)
					{
						_Log.Error("FourthPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
						return;
					}

					// For a numeric value the custom format rounds to five decimals. For example,
					// 1.2345678 gives "K4 = 1.23457 ", with a trailing space.
					string K4str = string.Format("K4 = {0:0.00000} ", (itemValueResult.Value));

					if (string.IsNullOrEmpty(K4str))
					{
						_Log.Error("FourthPointCalibrationStatus :: Enter : string is Null.", LogType.FileOnly);
						return;
					}

					// If the K4Text control is missing, the handler returns before the success
					// layout is shown and before Next is enabled.
					IControl ctrl = Controller.GetControl("K4Text");
					if (ctrl == null)
					{
						_Log.Error("FourthPointCalibrationStatus :: Enter : Failed to get the control", LogType.FileOnly);
						return;

					}

					StaticTextBlock K4textblock = ctrl as StaticTextBlock;
					if (K4textblock != null)
					{
						K4textblock.SetLabelText(K4str);
					}

				    HideOrShowControl("ProgressLayout", false);
				    HideOrShowControl("CalibrationSuccess", true);
				}

                // Next is enabled only when the result was shown; on any read error above the page
                // keeps only Cancel.
                Wizard.SetActionButtonState(MethodPageButtonState.Next);
            });
        }

        /// <summary>
        /// Called when the "Next" button is pressed.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (this.Controller == null)
            {
                return;
            }
            Wizard.RemoveAbortMethod("ReturnToAutoMode");
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(this.Controller, _Logger);
            // Both markers live in the controller's object store. calibFailed is checked first, so
            // a failed calibration goes to OOS even when blockmodeVal is also set.
            object calibStatus = this.Controller.GetObject("calibFailed");
            object backToAuto = this.Controller.GetObject("blockmodeVal");

            if (calibStatus != null) // Fail the method
            {
                Wizard.RemoveAbortMethod("ReturnToAutoMode");

                if (changeBlockModeStatus != null)
                {
					// The mode change reports a bool. True queues MethodCompletePage and false
					// queues CancelPage; the callback is invoked in both cases. The last two
					// arguments are the description strings of the target and actual parameter
					// enum values.
					changeBlockModeStatus.ChangeToOOSMode(delegate(bool resultCallback)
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
							Wizard.AddMethodPage("CancelPage");
                            callback.Invoke();
                        }
                    }, SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(), SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
                }
            }
            else if (backToAuto != null)
            {
                // Swaps the result layout for the completion layout while the switch back to Auto
                // runs.
                HideOrShowControl("CalibrationResult", false);
                HideOrShowControl("CalibrationComplete", true);

                if (changeBlockModeStatus != null)
                {
                    // Returning to Auto uses the same parameter descriptions. A failure here
                    // queues NotAbleToSetAutoPage instead of CancelPage.
                    changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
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
                    }, SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(), SOLRELIO.Util.EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
                }
            }
            else // Method Completed Successfully
            {
				// Neither marker is set, so the block mode is left unchanged.
				Wizard.AddMethodPage("MethodCompletePage");
                callback.Invoke();
            }
        }

        /// <summary>
        /// Hide or show control
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowControl(string name, bool status)
        {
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
    }
}
