/*
 * Drives a save-matrix-file wizard through four page classes that share state through the
 * controller and the wizard. SaveMatrixFileFlow reads device features and picks the first page
 * name. SaveMatrixEnableOOS moves the device transducer block to OOS mode and registers an abort
 * method. SaveMatrixFile writes a save request, then the curve number and file name, and polls
 * CONF_FILE_STATUS on a pool thread until it leaves the updating state. SaveLoadMatrixResult
 * checks the "blockmodeVal" object stored by the flow page and, when it is present, requests Auto
 * mode again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SOLRELIO.Controls;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Data;
using SOLRELIO.Core;
using SOLRELIO.Common;
using SOLRELIO.Client;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Media;
using SOLRELIO.Device;
using FFBL = SOLRELIO.FoundationFieldbus;


namespace SOLRELIO.DTM5700FFBL
{
	#region SaveMatrixFileFlow
	public class SaveMatrixFileFlow : MethodPage
	{
		public SaveMatrixFileFlow(ILogger logger)
			: base(logger)
		{
		}

		/// <summary>
		/// Reads the five listed features in one VerifyFeatureRead call and maps them to a starting
		/// page name. The branches are tested in order, so a write lock wins over a disabled CM
		/// feature, which wins over the Auto-mode case.
		/// </summary>
		public override void GetFlow(GenericCallback callback)
		{
			ReadFeatures featureRead = new ReadFeatures(this.Controller, this._Log);
			List<string> featureNames = new List<string>();
			
			featureNames.Add("IsDeviceTBAUTO");
			featureNames.Add("IsWriteLockEnabled");
			featureNames.Add("IsCMEnabled");
			// IsCMEnabled asks the CM licence too.
			featureNames.Add("IsCMFeatureLicensed");
			featureNames.Add("IsPhysicalWriteLockEnabled");
		
			featureRead.VerifyFeatureRead((resultCallBack) =>
			{
				// If the controller or device is gone when the read completes, callback is never
				// called and no page is chosen.
				if (this.Controller == null || this.Controller.Device == null)
				{
					return;
				}
			
				if (resultCallBack==true)
				{
					// Either a software or a physical write lock is enough to divert to
					// WriteLockEnabledFlowPage.
					if (this.Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || this.Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
					{
						callback("WriteLockEnabledFlowPage");
					}
					else if (!this.Controller.Device.IsFeatureEnabled("IsCMEnabled"))
					{
						callback("CMFeatureNotEnabledPage");
					}
					else if (this.Controller.Device.IsFeatureEnabled("IsDeviceTBAUTO"))
					{
						// Storing blockmodeVal records that the block started in Auto;
						// SaveLoadMatrixResult treats a non-null value as the signal to switch the
						// block back.
						this.Controller.SetObject("blockmodeVal", (byte)DTM5700FFConstants.ModeAuto);
						callback("EnableOOSPage");
					}
					else
					{
						callback("SaveMatrixPage");
					}
				}
				else
				{	//Unexpected error occurred
					// A false result from the feature read is logged and sends the wizard to
					// CancelPage.
					_Log.Error("SaveMatrixFileFlow :: GetFlow : Features are not enabled.", LogType.FileOnly);
					callback("CancelPage");
				}

			}, featureNames);
		}
	}
	#endregion

	#region SaveMatrixEnableOOS
	public class SaveMatrixEnableOOS : MethodPage
	{
		private ILogger _Logger;
		public SaveMatrixEnableOOS(ILogger logger)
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
			// Only Cancel is left active while the mode change is pending.
			this.Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
			ChangeBlockModeStatus blkModeChange = new ChangeBlockModeStatus(this.Controller, this._Logger);
			if (blkModeChange != null)
			{
				// The target and actual parameter names come from the enum descriptions of the
				// device TB parameters, so this mode change works on the device transducer block
				// rather than the measurement block.
				blkModeChange.ChangeToOOSMode((resultCallback) =>
				{
				   if (this.Controller == null || this.Wizard == null)
					{
						return;
					}

					if (!resultCallback)
					{
						_Log.Error("SaveMatrixEnableOOS :: OnNext :  Failed to write Device TB target value", LogType.FileOnly);
						// When ChangeToOOSMode reports failure, no abort method is registered and
						// the wizard moves to NotAbleToSetOOSPage.
						this.Wizard.AddMethodPage("NotAbleToSetOOSPage");
						callback();
						return;
					}

					// The abort method is registered only after OOS mode succeeded;
					// SaveLoadMatrixResult removes it again before it requests Auto itself.
					this.Wizard.AddAbortMethod("ReturnDTBToAutoMode", true);
					this.Wizard.AddMethodPage("SaveMatrixPage");
					callback();
				}, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
			}
		}
	}
	#endregion	

	#region SaveMatrixFile
	public class SaveMatrixFile : MethodPage
	{
		/// <summary>
		/// Set true once a status read returns 2; while it is false, MatrixResult sleeps 3 seconds
		/// before reading, so only the first poll is delayed.
		/// </summary>
		private bool isValue;
		public SaveMatrixFile(ILogger logger)
			: base(logger)
		{
		}

		public override void OnNext(LoadNextCallback callback)
		{
			if (this.Controller == null)
			{
                return;
			}

			// Both values are looked up before any write, so a missing curve number or file name
			// stops the page before the device is written; in that case callback is not called.
			DataItem matrixItem = this.Controller.GetItem("CONF_FILE_CURVE_NUM");
			if (matrixItem == null  || matrixItem.UserValue == null)
			{
				_Log.Error("SaveMatrixFile :: OnNext: matrixItem  or matrixItem.UserValue is Null.", LogType.FileOnly);
				return;
			}

			DataItem fileItem = this.Controller.GetItem("CONF_FILE_NAME");
			if (fileItem == null || fileItem.UserValue == null)
			{
				_Log.Error("SaveMatrixFile :: OnNext: fileItem  or fileItem.UserValue is Null.", LogType.FileOnly);
				return;
			}

			ItemValueCollection itemsToWrite= new ItemValueCollection();	
			//Set method 5 for Save as New File     
			itemsToWrite.Add(new ItemValue("CONF_FILE_TYPE", (byte)5));
			//Set Confirm file as 1
			itemsToWrite.Add(new ItemValue("CONF_FILE_SAVE", (byte)1));

			// Buttons stay disabled across both writes and the status polling that follows.
			this.Wizard.SetActionButtonState(MethodPageButtonState.Disabled);
			this.Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal}, itemsToWrite,

				delegate(WriteResponse writeResponse)
				{
					if (this.Controller == null || this.Wizard == null)
					{
						return;
					}

					if (writeResponse == null || writeResponse.ResultCollection == null)
					{
						_Log.Error("SaveMatrixFile :: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
						return;
					}
					// A failed first write adds AbortPage and advances, and the second write is
					// never sent.
					if (Common.StatusCode.IsError((Common.StatusCode)writeResponse.Status.Code))
					{
						_Log.Error(string.Format("SaveMatrixFile :: OnNext : Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
						this.Wizard.AddMethodPage("AbortPage");
						callback();
						return;
					}

					// Once the save request is accepted, the input layout is hidden and the
					// transfer acknowledgement layout is shown.
					HideOrShowControl("ControlsLayout", false);
					HideOrShowControl("TransferAckLayout", true);

					// The same collection is reused for the second write; it is cleared only
					// inside the first write's response, after that write has completed.
					itemsToWrite.Clear();
					//Setting Matrix File
					itemsToWrite.Add(new ItemValue("CONF_FILE_CURVE_NUM", matrixItem.UserValue));
					//Setting New File name
					itemsToWrite.Add(new ItemValue("CONF_FILE_NAME", fileItem.UserValue));
					this.Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal}, itemsToWrite,

						delegate(WriteResponse writeResult)
						{  //re-write to take the response of confirming Matrix file name into account.
							if (this.Controller == null || this.Wizard == null)
							{
								return;
							}

							if (writeResult == null || writeResult.ResultCollection == null)
							{
								_Log.Error("SaveMatrixFile :: writeResult: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
								return;
							}
							if (Common.StatusCode.IsError((Common.StatusCode)writeResult.Status.Code))
							{
								_Log.Error(string.Format("SaveMatrixFile :: writeResult : Write is Failed : Response code : {0}", writeResult.Status.Code), LogType.FileOnly);
								this.Wizard.AddMethodPage("AbortPage");
								callback();
							}
							else
							{
								// MatrixResult may sleep for 3 seconds, so it is queued on a pool
								// thread rather than run on the thread that delivered the write
								// response. The callback travels inside an object array as its
								// state.
								ThreadPool.QueueUserWorkItem((State) =>
								{
									MatrixResult(new object[] { callback });
								});
							}
						});
				});
		}
		
		/// <summary>
		/// Unpacks the callback from the same object array MatrixResult receives. If both the
		/// callback and the wizard are present, it adds AbortPage and advances; a malformed state
		/// does nothing.
		/// </summary>
		private void AbortPolling(object State)
		{
			object[] objects = State as object[];
			LoadNextCallback callback = (objects != null && objects.Length > 0) ? objects[0] as LoadNextCallback : null;
			if (callback != null && this.Wizard != null)
			{
				this.Wizard.AddMethodPage("AbortPage");
				callback();
			}
		}

		//read till the CONF_FILE_STATUS changes to value others than 2. 
		
		public void MatrixResult( object State)
		{
			if(isValue == false)
			{
				//3 sec delay . Not required. But as per DD side that the status message will be available only after reading cycle.
				Thread.Sleep(3000);
			}

			if (this.Controller != null && this.Wizard != null)
			{
				ItemCollection ItemsToRead = new ItemCollection();
				ItemsToRead.Add(new Item("CONF_FILE_STATUS"));
				// Each poll is a single online read of CONF_FILE_STATUS, and the response decides
				// whether to poll again, abort or finish.
				this.Controller.ReadAsync(new OperationContext() { Priority = Priorities.Normal, OperationMode = OperationMode.Online }, ItemsToRead,
				delegate(ReadResponse readresponse)
				{
					if (this.Controller == null || this.Wizard == null)
					{
						return;
					}

					if (readresponse == null || readresponse.ResultCollection == null)
					{
						_Log.Error("SaveMatrixFile :: MatrixResult : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
						// A null response, a null status value, an error status and an unparsable
						// value all end polling through AbortPolling.
						AbortPolling(State);
						return;
					}
					if(readresponse.ResultCollection["CONF_FILE_STATUS"].Value == null)
					{
						_Log.Error("SaveMatrixFile :: MatrixResult : readresponse or  readresponse.ResultCollection is Null.", LogType.FileOnly);
						AbortPolling(State);
						return;
					}

					if (Common.StatusCode.IsError(readresponse.Status))
					{
						_Log.Error(string.Format("SaveMatrixFile :: MatrixResult : Read is Failed, Response code : {0}", readresponse.Status.Code), LogType.FileOnly);
						AbortPolling(State);
						return;
					}
					
					UInt16 i = 0;
					// The value is parsed from its string form, so a status of 3 parses to 3,
					// while text or a negative number fails and aborts.
					if (!UInt16.TryParse(readresponse.ResultCollection["CONF_FILE_STATUS"].Value.ToString(), out i))
					{
						_Log.Error(string.Format("SaveMatrixFile :: MatrixResult : Failed to Convert the Value {0}", readresponse.ResultCollection["CONF_FILE_STATUS"].Value), LogType.FileOnly);
						AbortPolling(State);
						return;
					}
					// The callback is unpacked here once a valid status is read; an error status or
					// unparsable value goes to the abort page.
					object[] objects = State as object[];

					if (this.Controller == null || objects == null || objects.Length <= 0)
					{
						_Log.Error("SaveMatrixFile :: MatrixResult : array or array.Length is Null", LogType.FileOnly);
						return;
					}
					LoadNextCallback callback = objects[0] as LoadNextCallback;
					if (callback == null)
					{
						_Log.Error("SaveMatrixFile :: MatrixResult : callback object is Null", LogType.FileOnly);
						return;
					}

					//CONF_FILE_STATUS is "Updating"
					if (i == 2)
					{
						// Status 2 sets isValue and calls MatrixResult again straight from this
						// response handler, so the next read is issued at once without the 3 s
						// sleep; this repeats until another value arrives.
						isValue = true;
						MatrixResult(State);
					}
					//CONF_FILE_STATUS is "Failed". 
					else if (i == 1)
					{
						this.Wizard.AddMethodPage("FailedToSaveMatrixPage");
						callback();
					}
					//CONF_FILE_STATUS is "Updated". 
					else
					{
						// Any value other than 1 or 2, for example 0 or 3, is treated as a
						// successful save.
						this.Wizard.AddMethodPage("SaveSuccessfulPage");
						callback();
					}

				});
			}
		}

		/// <summary>
		/// Sets Visible on whatever control has the name; a name with no control is ignored.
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
	}
	#endregion

	#region SaveLoadMatrixResult
	public class SaveLoadMatrixResult : MethodPage
	{
		private ILogger _Logger;
		public SaveLoadMatrixResult(ILogger logger)
			: base(logger)
		{
			_Logger = logger;
		}

		public override void OnNext(LoadNextCallback callback)
		{
			if (this.Controller == null)
			{
				return;
			}

			// A null blockmodeVal means the flow page stored no Auto mode to restore, so the
			// method completes directly.
			object tmp = this.Controller.GetObject("blockmodeVal");
			ChangeBlockModeStatus blkModeChange = new ChangeBlockModeStatus(this.Controller, this._Logger);
			if (tmp == null)
			{
				this.Wizard.AddMethodPage("MethodCompletePage");
				callback();
			}
			else if (blkModeChange != null)
			{
				// Message1 is hidden and Message2 is shown while the block is switched back.
				HideOrShowControl("Message1", false);
				HideOrShowControl("Message2", true);

				// The ReturnDTBToAutoMode abort method added by SaveMatrixEnableOOS is dropped
				// before this page requests Auto itself.
				this.Wizard.RemoveAbortMethod("ReturnDTBToAutoMode");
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
						// If Auto cannot be set, the wizard shows NotAbleToSetAutoPage instead of
						// MethodCompletePage.
						this.Wizard.AddMethodPage("NotAbleToSetAutoPage");
						callback();
					}
				}, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBTargetParam).ToString(), EnumUtility.GetEnumDescription(DeviceBlockConfigParam.DeviceTBActualParam).ToString());
			}
		}

		/// <summary>
		/// Unlike the other HideOrShowControl versions, this one only changes StaticTextBlock
		/// controls; a control of any other type with that name is left as it is.
		/// </summary>
		private void HideOrShowControl(string name, bool status)
		{
			IControl control = this.Controller.GetControl(name);
			if (control != null)
			{
				StaticTextBlock ctrl = control as StaticTextBlock;
				if (ctrl != null)
				{
					ctrl.Visible = status;
				}
			}

		}
	}
	#endregion
}
