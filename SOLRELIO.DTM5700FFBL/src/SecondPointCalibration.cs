/*
 * Runs a second-point calibration wizard through four page classes that pass state through the
 * controller. SecondPointCalibrationFlow reads features and chooses the first page, storing
 * "blockmodeVal" when the measurement transducer block is in Auto. SecondPointCalibrationEnableOOS
 * switches that block to OOS and registers the ReturnToAutoMode abort method.
 * SecondPointCalibration writes HIGH_DENSITY_CAL and D2 in one online write, then waits 10 seconds
 * on a pool thread before advancing. SecondPointCalibrationStatus reads the calibration status and
 * K2, shows the result and records "calibFailed" on failure; on Next it uses calibFailed and
 * blockmodeVal to pick the mode change.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Client;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using SOLRELIO.Device;
using FFBL = SOLRELIO.FoundationFieldbus;

namespace SOLRELIO.DTM5700FFBL
{
	#region SecondPointCalibrationFlow
	public class SecondPointCalibrationFlow : MethodPage
	{
		public SecondPointCalibrationFlow(ILogger logger)
			: base(logger)
		{

		}

		/// <summary>
		/// Reads three features and maps them to the first page name, in the priority order write
		/// lock, sensor failure, then Auto mode.
		/// </summary>
		public override void GetFlow(GenericCallback callback)
		{
			ReadFeatures featureRead = new ReadFeatures(this.Controller, this._Log);
			List<string> featureNames = new List<string>();

			featureNames.Add("IsMeasurementTBAUTO");
			featureNames.Add("IsWriteLockEnabled");
			featureNames.Add("IsSensorFailed");

			featureRead.VerifyFeatureRead((resultCallBack) =>
			{
				// A false feature read is logged and goes to BadStatusAbortPage whatever the
				// controller state; the controller check applies only to the success branch.
				if(resultCallBack == true)
				{
					// If the controller or device is gone, callback is not called and no start
					// page is chosen.
					if (this.Controller == null || this.Controller.Device == null)
					{
						return;
					}

					if (this.Controller.Device.IsFeatureEnabled("IsWriteLockEnabled"))
					{
						callback("WriteLockEnabledFlowPage");
					}
					else if (this.Controller.Device.IsFeatureEnabled("IsSensorFailed"))
					{
						callback("SensorErrorPage");
					}
					else if (this.Controller.Device.IsFeatureEnabled("IsMeasurementTBAUTO"))
					{
						// blockmodeVal marks that the measurement block started in Auto;
						// SecondPointCalibrationStatus.OnNext reads it to decide whether to switch
						// the block back.
						this.Controller.SetObject("blockmodeVal", (byte)DTM5700FFConstants.ModeAuto);
						callback("EnableOOSPage");
					}
					else
					{
						//Do normal flow
						callback("SetFlowZeroPage");
					}
				}
				else
				{	//Unexpected error occurred
					_Log.Error("SecondPointCalibrationFlow :: GetFlow : Features are not enabled.", LogType.FileOnly);
					callback("BadStatusAbortPage");
				}

			}, featureNames);
		}
	}
	#endregion

	#region SecondPointCalibrationEnableOOS
	public class SecondPointCalibrationEnableOOS : MethodPage
	{
		private ILogger _Logger;
		public SecondPointCalibrationEnableOOS(ILogger logger)
			: base(logger)
		{
			_Logger = logger;
		}

		public override void OnNext(LoadNextCallback callback)
		{
			if (this.Controller == null || this.Controller.Device == null)
			{
				return;
			}
			// Only Cancel is active while the mode change runs.
			this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
			ChangeBlockModeStatus blkModeChange = new ChangeBlockModeStatus(this.Controller,this._Logger);
			if (blkModeChange != null)
			{
				if (this.Controller == null || this.Wizard == null)
				{
					return;
				}

				// The parameter names come from the measurement TB enum descriptions, so this
				// targets the measurement transducer block rather than the device block used by
				// the save-matrix pages.
				blkModeChange.ChangeToOOSMode((resultCallback) =>
				{
					if (!resultCallback)
					{
						_Log.Error("SecondPointCalibrationEnableOOS :: OnNext :  Failed to write Measurement TB target value", LogType.FileOnly);
						// On failure no abort method is registered and the wizard moves to
						// NotAbleToSetOOSPage.
						this.Wizard.AddMethodPage("NotAbleToSetOOSPage");
						callback();
						return;
					}

					//Set the Abort method so that the block will be returned to Auto when user uses abort. 
					this.Wizard.AddAbortMethod("ReturnToAutoMode",true);
					this.Wizard.AddMethodPage("SetFlowZeroPage");
					callback();
				}, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
			}
		}
	}
	#endregion

	#region SecondPointCalibration
	public class SecondPointCalibration : MethodPage
	{
		public SecondPointCalibration(ILogger logger)
			: base(logger)
		{
		}

		public override void OnNext(LoadNextCallback callback)
		{
			if (this.Controller == null)
			{
				return;
			}

			// Any invalid hot item ends the method before D2 is read: all queued pages are removed
			// and only BadStatusAbortPage is added.
			bool invalidHotItem = this.Controller.IsInValidHotItemsExist();
			//If invalid hotitems found abort the method.       
			if (invalidHotItem)
			{
				this.Wizard.RemoveAllPages();
				if (this.Wizard == null)
				{
					this._Log.Error("SecondPointCalibration :: OnNext : Wizard is null.", LogType.FileOnly);
					return;
				}
				this.Wizard.AddMethodPage("BadStatusAbortPage");
				callback();
				return;
			}

			// The UserValue of D2 is what gets sent to the device; a missing item or value makes
			// the page return without calling callback.
			DataItem item = this.Controller.GetItem("D2");
			if (item == null || item.UserValue == null)
			{
				_Log.Error("SecondPointCalibration :: OnNext : item or  item.UserValue is Null.", LogType.FileOnly);
				return;
			}
			this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);

			//Currently Drop Down showing for the Launch methods so need to remove the silent read.//
			this.Wizard.IsWidgetEnabled = false;

			ItemValueCollection LocalValues = new ItemValueCollection();
			// HIGH_DENSITY_CAL set to 1 and the D2 value go out in the same write, so the device
			// receives the calibration value together with the command.
			LocalValues.Add(new ItemValue("HIGH_DENSITY_CAL", (byte)1));
			LocalValues.Add(new ItemValue("D2", item.UserValue));

			this.Controller.WriteAsync( new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal}, LocalValues,
				delegate(WriteResponse writeresponse)
				{
					if (this.Controller == null || this.Controller.Device == null)
					{
						_Log.Error("SecondPointCalibration :: OnNext : Controller or  Controller.Device is Null.", LogType.FileOnly);
						return;
					}

					if (writeresponse == null || writeresponse.ResultCollection == null)
					{
						_Log.Error("SecondPointCalibration :: OnNext : writeresponse or  writeresponse.ResultCollection is Null.", LogType.FileOnly);
						return;
					}

					if (Common.StatusCode.IsError(writeresponse.Status))
					{
						_Log.Error(string.Format("SecondPointCalibration :: OnNext : Write is Failed, Response code : {0}", writeresponse.Status.Code), LogType.FileOnly);
						// A write error clears the queued pages and replaces them with
						// BadStatusAbortPage, as for invalid hot items.
						this.Wizard.RemoveAllPages();
						if (this.Wizard == null)
						{
							this._Log.Error("SecondPointCalibration :: OnNext : Wizard is null.", LogType.FileOnly);
							return;
						}
						this.Wizard.AddMethodPage("BadStatusAbortPage");
						callback();
					}
					else
					{  //Controls Panel.
						HideOrShowControl("D2Layout", false);

						//progress Panel.
						HideOrShowControl("ProgressLayout", true);

						//Delay of 10 sec in reading.. (as per DD all the 4 values will be available in 10 sec). we can remove the dely if all the data is available.
						{
							// The callback is packed into an object array so
							// SecondCalib10SecondsDelay can unpack it on the pool thread, and the
							// write-response thread is not held by the sleep.
							ThreadPool.QueueUserWorkItem(new WaitCallback(SecondCalib10SecondsDelay), new object[] { callback });
						}
					}
				});
		} 
		
		/// <summary>
		/// Shows or hides the named layout control.
		/// </summary>
		/// <param name="name">Name of the layout control.</param>
		/// <param name="status">True to show the control, false to hide it.</param>
		private void HideOrShowControl(string name, bool status)
		{
			IControl control = this.Controller.GetControl(name);
			if (control != null)
			{
				IControl ctrl = control;
				if (ctrl != null)
				{
					ctrl.Visible = status;
				}
			}
		}
		// delay because, the result values only get assigned after 10s. Before 10s the previous released values are used.// 
		private void SecondCalib10SecondsDelay(object State)
		{
			// The 10000 ms sleep blocks only the pool thread that runs this method.
			Thread.Sleep(10000);
			//Pass the control from this page to the result page. so that OK button will be pressed.. 
			object[] objects = State as object[];
			if (this.Controller == null || objects == null || objects.Length <= 0)
			{
				_Log.Error("SecondPointCalibration :: SecondCalib10SecondsDelay : Controller or array or array.Length is Null", LogType.FileOnly);
				return;
			}
			// No page is added here, unlike the write-failure path; the callback just advances the
			// wizard.
			LoadNextCallback callback = objects[0] as LoadNextCallback;
			if (callback != null && this.Controller != null)
			{
				callback();
			}
		}
	}
	#endregion

	#region SecondPointCalibrationStatus
	public class SecondPointCalibrationStatus : MethodPage
	{
	    private ILogger _Logger;
        
        public SecondPointCalibrationStatus(ILogger logger)
			: base(logger)
		{
            _Logger = logger;
		}

		#region Class Methods
		/// <summary>
		/// Reads calibration status and K2 when the page is entered, then shows either the failure
		/// or the success layout and enables Next. Any early return on missing data leaves only
		/// Cancel active.
		/// </summary>
		public override void Enter()
		{
			if (this.Controller == null)
			{
				return;
			}
			this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
			ItemCollection ItemsToRead = new ItemCollection();
			ItemsToRead.Add(new Item("MEA_DEV_FEA_CAL_STATUS"));
			ItemsToRead.Add(new Item("K2"));
			this.Controller.ReadAsync(new OperationContext() { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, ItemsToRead,
				delegate(ReadResponse readresponse)
				{
					if (this.Controller == null || this.Wizard == null)
					{
						return;
					}

					if (readresponse == null || readresponse.ResultCollection == null)
					{
						_Log.Error("SecondPointCalibrationStatus :: Enter : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
						return;
					}
					if (Common.StatusCode.IsError(readresponse.Status))
					{
						_Log.Error(string.Format("SecondPointCalibrationStatus :: Enter : Read is Failed, Response code : {0}", readresponse.Status.Code), LogType.FileOnly);
						return;
					}

					ItemValueResult itemValueResult = null;
					// The result is found by name, so the order of items in the response does not
					// matter; a missing item yields null and the page returns.
					itemValueResult = readresponse.ResultCollection.Where(RC => (RC.Name == "MEA_DEV_FEA_CAL_STATUS")).FirstOrDefault();

					if (itemValueResult == null || itemValueResult.Value == null)
					{
						_Log.Error("SecondPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
						return;
					}

					// The status is compared as text, so only a value whose string form is exactly
					// "True" counts as failed; anything else goes to the K2 branch.
					if (itemValueResult.Value.ToString() == "True") //failed
					{
						HideOrShowControl("ProgressLayout", false);
						HideOrShowControl("CalibrationFailed", true);
						// calibFailed is stored as UInt32 1; OnNext only checks it for null, so
						// the stored number itself is not read.
						this.Controller.SetObject("calibFailed", (UInt32)1);
					}
					else
					{
						itemValueResult = readresponse.ResultCollection.Where(RC => (RC.Name == "K2")).FirstOrDefault();
						if (itemValueResult == null || itemValueResult.Value == null)
						{
							_Log.Error("SecondPointCalibrationStatus :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
							return;
						}
						// The format 0.00000 rounds to five decimals, so a numeric K2 of 1.2345678
						// becomes "K2 = 1.23457 ".
						string Valuetext = string.Format("K2 = {0:0.00000} ", itemValueResult.Value);
						if (string.IsNullOrEmpty(Valuetext))
						{
							_Log.Error("SecondPointCalibrationStatus :: Enter : string is Null.", LogType.FileOnly);
							return;
						}
						// If the K2Text control is missing, the method returns before the layouts
						// swap and before Next is enabled.
						IControl control = this.Controller.GetControl("K2Text");
						if (control == null)
						{
							_Log.Error("SecondPointCalibrationStatus :: Enter : Failed to get the control", LogType.FileOnly);
							return;
						}
						StaticTextBlock ctrl = control as StaticTextBlock;
						if (ctrl != null)
						{
							ctrl.SetLabelText(Valuetext);
						}
						//Hide progress layout and show success page.
						HideOrShowControl("ProgressLayout", false);
						HideOrShowControl("CalibrationSuccess", true);
					}

					//set the OK button. 
					this.Wizard.SetActionButtonState(MethodPageButtonState.Next);
				});
		}

		/// <summary>
		/// Chooses among three endings: calibFailed present, blockmodeVal present, or neither.
		/// calibFailed is checked first, so a failed calibration never takes the return-to-Auto
		/// branch even when blockmodeVal is set.
		/// </summary>
		public override void OnNext(LoadNextCallback callback)
		{
            if (this.Controller == null)
            { 
                return;
            }

			ChangeBlockModeStatus blkModeChange = new ChangeBlockModeStatus(this.Controller,this._Logger);
			object Error = this.Controller.GetObject("calibFailed");
			object obj = this.Controller.GetObject("blockmodeVal");

			//Remove the page to return to Auto Mode.. 
			if (Error != null)
			{
				this.Wizard.RemoveAbortMethod("ReturnToAutoMode");
				if (blkModeChange != null)
				{
					// After a failed calibration the measurement block is sent to OOS mode;
					// success goes to MethodCompletePage and failure to CancelPage.
					blkModeChange.ChangeToOOSMode((resultCallback) =>
					{
						if (this.Controller == null || this.Wizard == null)
						{
							return;
						}

						if (resultCallback)
						{
							this.Wizard.AddMethodPage("MethodCompletePage");
							callback();
						}
						else
						{
							//Device in Error. 
							this.Wizard.AddMethodPage("CancelPage");
							callback();
						}
					}, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
				}
			}
			else if (obj != null)
			{
				// Example: the calibration succeeded and the flow page stored blockmodeVal, so the
				// result layout is hidden, the complete layout is shown, the abort method is
				// dropped and Auto is requested.
				HideOrShowControl("CalibrationResult", false);
				HideOrShowControl("CalibrationComplete", true);
				
				this.Wizard.RemoveAbortMethod("ReturnToAutoMode");
				if (blkModeChange != null)
				{
					blkModeChange.ChangeToAutoServiceMode((resultCallback) =>
					{
						if (this.Controller == null || this.Wizard == null)
						{
							return;
						}

						if (resultCallback)
						{
							this.Wizard.AddMethodPage("MethodCompletePage");
							callback();
						}
						else
						{
							this.Wizard.AddMethodPage("NotAbleToSetAutoPage");
							callback();
						}
					}, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
				}
			}
			else
			{
				// Neither object is set: the calibration succeeded and no blockmodeVal was stored,
				// so no mode change is requested.
				this.Wizard.AddMethodPage("MethodCompletePage");
				callback();
			}
		}

		/// <summary>
		/// Sets Visible on any control found by name, whatever its type; a missing name is ignored.
		/// </summary>
		private void HideOrShowControl(string name, bool status)
		{
			IControl control = this.Controller.GetControl(name);
			if (control != null)
			{
				IControl ctrl = control;
				if (ctrl != null)
				{
					ctrl.Visible = status;
				}
			}

		}
		#endregion Class Methods
	}
	#endregion
}
