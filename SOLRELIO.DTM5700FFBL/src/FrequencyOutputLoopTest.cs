/*
 * Provides the wizard pages of a frequency output loop test. GetFlow picks the first page from the
 * write-lock features. FrequencyOutputEntry either writes a preset FO_FIXED_VALUE with FO_SIMULATE
 * = 1, or routes to the edit page or the exit page. EnterFrequencyOutputValue writes a
 * user-entered value. FrequencyOutputResult reads FO_OUT, shows it, then requeues the entry page,
 * so the test loops until the user exits. FrequencyOutputExit and AbortFrequencyOutputLoopTest
 * both write FO_FIXED_VALUE = 0 and FO_SIMULATE = 0. The entry page registers the abort page by
 * name each time it is entered.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Util;
    using SOLRELIO.Device;
    using SOLRELIO.Client;
    using SOLRELIO.Core;
    using SOLRELIO.Data;
    using SOLRELIO.Delegates;
    using SOLRELIO.Common;
    using System.Windows;
    /// <summary>
    /// Utility flow for Frequency Output Loop Test.
    /// </summary>
    public class FrequencyOutputLoopTestFlow : MethodPage
    {

        #region Constructors

        /// <summary>
        /// FrequencyOutputLoopTestFlow constructors.
        /// </summary>
        /// <param name="logger"></param>
        public FrequencyOutputLoopTestFlow(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {

        }
        #endregion

        #region Methods

        /// <summary>
        ///  Called to get the next page.
        /// </summary>
        /// <param name="callback"></param>
        public override void GetFlow(SOLRELIO.UI.GenericCallback callback)
        {
            // ReadFeatures reads the listed features first. A false result means they could not be
            // read, which leads to the cancel page.
            ReadFeatures readfeature = new ReadFeatures(Controller, _Log);
            List<string> items = new List<string>();
            items.Add("IsWriteLockEnabled");
            items.Add("IsPhysicalWriteLockEnabled");
			readfeature.VerifyFeatureRead(new ResultCallback(delegate(bool resultCallback)
            {
                if (Controller == null || Controller.Device == null)
                {
                    return;
                }

				if (resultCallback)
				{
					// Either the software lock or the physical lock is enough to route to the
					// write-lock page.
					if (this.Controller.Device.IsFeatureEnabled("IsWriteLockEnabled") || this.Controller.Device.IsFeatureEnabled("IsPhysicalWriteLockEnabled"))
					{
						callback.Invoke("WriteLockEnabledFlowPage");
					}
					else
					{
						callback.Invoke("FrequencyOutputEntryPage");
					}
				}
				else // if any of the features are not available
				{
					_Log.Error("FrequencyOutputLoopTestFlow :: GetFlow : Features not enabled.", LogType.FileOnly);
					callback.Invoke("MethodCancelledPage");
				}
			}), items);
        }
        #endregion
    }

	/// <summary>
	/// Abort for Frequency Output Loop Test.
	/// </summary>
	public class AbortFrequencyOutputLoopTest : MethodPage
	{
		private SOLRELIO.Util.ILogger _Logger;

		#region Constructors

		/// <summary>
		/// AbortFrequencyOutputLoopTest constructors.
		/// </summary>
		/// <param name="logger"></param>
		public AbortFrequencyOutputLoopTest(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
			_Logger = logger;
        }
		#endregion

		#region Methods

        /// <summary>
        ///  Called to set the device status to ideal status
        /// </summary>
		public override void Enter()
        {
            if (this.Controller == null)
            {
                return;
            }

			// Finish is set only after the write succeeds. On a write error no further state is
			// set, so Finish never becomes available.
			Wizard.SetActionButtonState(MethodPageButtonState.Disabled); // disable next and finish buttons
            Wizard.SetActionButtonState(MethodPageButtonState.AbortMethod);

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // This is the same pair of values FrequencyOutputExit writes when the user leaves the
            // test normally.
            itemValueCollection.Add(new ItemValue("FO_FIXED_VALUE", 0));
            itemValueCollection.Add(new ItemValue("FO_SIMULATE", 0));

            this.Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("AbortFrequencyOutputLoopTest : Enter: writeResponse or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("AbortFrequencyOutputLoopTest :: Enter: Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                    return;
                }

                Wizard.SetActionButtonState(MethodPageButtonState.Finish);
            });
        }
		#endregion
	}

    /// <summary>
    ///  FrequencyOutputEntry is used to do select frequency out value.
    /// </summary>
    public class FrequencyOutputEntry : MethodPage
    {
		private SOLRELIO.Util.ILogger _Logger;
		/// <summary>
		/// Holds OnNext's callback so FrequencyOutputLoopValue and its asynchronous write handler
		/// can advance the wizard. It is overwritten on every Next.
		/// </summary>
		private SOLRELIO.UI.LoadNextCallback _callback;

        #region Constructors

        /// <summary>
        /// FrequencyOutputEntry constructors.
        /// </summary>
        /// <param name="logger"></param>
        public FrequencyOutputEntry(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
			_Logger = logger;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called when the page is entered.
        /// </summary>
        public override void Enter()
        {
            if (this.Controller == null)
            {
                return;
            }

			// Widgets are turned back on here because both write paths turn them off. This page is
			// re-entered after each result page.
			Wizard.IsWidgetEnabled = true;
			Wizard.SetActionButtonState(MethodPageButtonState.Next);
			// Registers the abort page by class name, so every later page in the loop has an abort
			// that ends the simulation.
			Wizard.AddAbortMethod("AbortFrequencyOutputLoopTest", true);				
			// A result page still queued from an earlier pass is dropped, so each write queues its
			// own result page afresh.
			Wizard.RemovePage("FrequencyOutputResultPage");
        }

        /// <summary>
        /// Called when the "Next" button is pressed.
        /// </summary>
        /// <param name="callback"></param>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
			_callback = callback;
			// The radio selection maps to 1, 2 or 3. With the current mapping the default branch
			// is never reached.
			int loopType = selectFrequencyOutput();

			switch(loopType)
			{
			case 1:
				// Case 1 passes a value to write. Cases 2 and 3 pass marker strings that
				// FrequencyOutputLoopValue treats as routing keys, not as values.
				FrequencyOutputLoopValue("10000");
				break;
			case 2:
				FrequencyOutputLoopValue("EnterFreqOutput");
				break;
			case 3:
				FrequencyOutputLoopValue("ExitPage");
				break;
			default:
				break;
			}
        }

        /// <summary>
        /// Write frequency output value
        /// </summary>
        /// <param name="foFixedValue"></param>
		private void FrequencyOutputLoopValue(string foFixedValue)
        {
			if (string.IsNullOrEmpty(foFixedValue))
			{
				_Log.Error("FrequencyOutputEntry :: FrequencyOutputLoopValue : maFixedCurrent string is Null", LogType.FileOnly);
				return;
			}

			// The marker strings only queue a page and advance. Nothing is written to the device
			// on these paths.
			if (foFixedValue == "EnterFreqOutput")
			{
				Wizard.AddMethodPage("FrequencyOutputEditPage");
				_callback.Invoke();
				return;
			}
			else if (foFixedValue == "ExitPage")
			{
				Wizard.AddMethodPage("FrequencyOutputExitPage");
				_callback.Invoke();
				return;
			}

			// Widgets stay off until FrequencyOutputEntry.Enter runs again.
			Wizard.IsWidgetEnabled = false; // Disable Next/Finish/Back buttons
            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // The value is written as the string it was given, in the same request that sets
            // FO_SIMULATE to 1.
            itemValueCollection.Add(new ItemValue("FO_FIXED_VALUE", foFixedValue));
            itemValueCollection.Add(new ItemValue("FO_SIMULATE", 1));



            this.Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("FrequencyOutputEntry:: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("FrequencyOutputEntry ::OnNext: Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
					// Unlike the paths that clear the pages first, both outcomes here simply
					// append a page and then fall through to the callback.
					Wizard.AddMethodPage("BadStatusAbortPage");
                    
                }
                else
                {
					Wizard.AddMethodPage("FrequencyOutputResultPage");
					
                }

                _callback.Invoke();
            });
        }

		/// <summary>
		/// Returns 1 if rdb1000Hz reads "True", otherwise 2 if rdb_other reads "True", otherwise 3.
		/// If both read "True", rdb1000Hz wins. A missing item counts as not selected.
		/// </summary>
		private int selectFrequencyOutput()
		{
			DataItem rdb1000Hz = this.Controller.GetItem("rdb1000Hz");
			if(rdb1000Hz != null && rdb1000Hz.UserValue != null && rdb1000Hz.UserValue.ToString() == "True")
			{
				return 1;
			}

			DataItem rdbOther = this.Controller.GetItem("rdb_other");
			if(rdbOther != null && rdbOther.UserValue != null && rdbOther.UserValue.ToString() == "True")
			{
				return 2;
			}

			return 3;
		}
        #endregion
    }

    /// <summary>
    /// Frequency Output Loop Test Result
    /// </summary>
    public class FrequencyOutputResult : MethodPage
    {
		private SOLRELIO.Util.ILogger _Logger;

        #region Constructors

        /// <summary>
        /// FrequencyOutputResult constructors.
        /// </summary>
        /// <param name="logger"></param>
        public FrequencyOutputResult(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
			_Logger = logger;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called when the page is entered.
        /// </summary>
        public override void Enter()
        {
            if (this.Controller == null)
            {
                return;
            }

			ItemCollection items = new ItemCollection();
			items.Add(new Item("FO_OUT"));

            Wizard.SetActionButtonState(MethodPageButtonState.Disabled); // disable next and finish buttons

			// This read carries the controller's session id and Low priority, unlike the other
			// requests in this file.
			this.Controller.ReadAsync(new OperationContext() { SessionID = this.Controller.SessionID, OperationMode = OperationMode.Online, Priority = Priorities.Low }, items, delegate(ReadResponse readResponse)
			{
                if (Controller == null || Wizard == null)
                {
                    return;
                }
				if (readResponse == null || readResponse.ResultCollection == null)
				{
					_Log.Error("FrequencyOutputResult :: Enter : readResponse or  readResponse.ResultCollection is Null.", LogType.FileOnly);
					return;
				}
				if (StatusCode.IsError(readResponse.Status))
				{
					_Log.Error(string.Format("FrequencyOutputResult :: Enter : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
					return;
				}
				ItemValueResult itemValueResult = readResponse.ResultCollection.Where(RC => RC.Name == "FO_OUT").FirstOrDefault();
				if (itemValueResult == null || itemValueResult.Value == null)
				{
					_Log.Error("FrequencyOutputResult :: Enter : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
					return;
				}

				// For a numeric value this gives four decimals, for example 12.5 becomes
				// "12.5000".
				string FrequencyOutputval = string.Format("{0:0.0000}", itemValueResult.Value);
				// The resource string is used as a composite format with the value as {0}. A
				// pattern without {0} shows text without the value.
				string str = this.Controller.ResourceProvider.GetString("freq_out_fix_label");
				if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(FrequencyOutputval))
				{
					_Log.Error("MAOutputResult :: Enter : FrequencyOutputString or str is Null.", LogType.FileOnly);
					return;
				}

				string FrequencyOutputmsg = string.Format(str, FrequencyOutputval);
				if (string.IsNullOrEmpty(FrequencyOutputmsg))
				{
					_Log.Error("FrequencyOutputResult :: Enter : FrequencyOutputmsg is Null or Empty", LogType.FileOnly);
					return;
				}

				// Output Message
				IControl control = Controller.GetControl("FrequencyOutputmsg");
				if (control == null)
				{
					_Log.Error("FrequencyOutputResult :: Enter : Failed to get the control FrequencyOutputMsg ", LogType.FileOnly);
					return;
				}

				StaticTextBlock ml1 = control as StaticTextBlock;
				if (ml1 != null && !string.IsNullOrEmpty(FrequencyOutputmsg))
				{
					ml1.SetLabelText(FrequencyOutputmsg);
				}

                // Next is enabled only after the message is set. Every failure above leaves all
                // buttons disabled.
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
			// Replacing every queued page with the entry page makes Next start another pass of the
			// test.
			Wizard.RemoveAllPages();
			if(Wizard == null)
            {
                _Log.Error("FrequencyOutputResult :: OnNext : Wizard is null.", LogType.FileOnly);
                return;
			}
			Wizard.AddMethodPage("FrequencyOutputEntryPage");
            callback.Invoke();
        }
        #endregion
    }

    public class FrequencyOutputExit : MethodPage
    {
		private SOLRELIO.Util.ILogger _Logger;

        #region Constructors

        /// <summary>
        /// FrequencyOutputExit constructors.
        /// </summary>
        /// <param name="logger"></param>
		public FrequencyOutputExit(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
			_Logger = logger;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Ends the test by writing the reset values. It then queues MethodCompletePage on success
        /// or BadStatusAbortPage on error, and invokes the callback in both cases.
        /// </summary>
        public override void OnNext(SOLRELIO.UI.LoadNextCallback callback)
        {
            if (this.Controller == null)
            {
                return;
            }

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            itemValueCollection.Add(new ItemValue("FO_FIXED_VALUE", 0));
            // Simulate is turned off and the output is fixed at 0 on exit.
            itemValueCollection.Add(new ItemValue("FO_SIMULATE", 0));

            this.Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, itemValueCollection, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Controller.Device == null || Wizard == null)
                {
                    _Log.Error("FrequencyOutputExit :: OnNext : Controller or Wizard is Null.", LogType.FileOnly);
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("FrequencyOutputExit :: OnNext: writeResponse  or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("FrequencyOutputExit:OnNext: Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
					Wizard.AddMethodPage("BadStatusAbortPage");
                }
                else
                {
					Wizard.AddMethodPage("MethodCompletePage");
                }
                callback.Invoke();
            });
        }

        #endregion
    }

	/// <summary>
	/// Enter Frequency Output value
	/// </summary>
	public class EnterFrequencyOutputValue : MethodPage
    {
		private SOLRELIO.Util.ILogger _Logger;

        #region Constructors

        /// <summary>
        /// EnterFrequencyOutputValue constructors.
        /// </summary>
        /// <param name="logger"></param>
        public EnterFrequencyOutputValue(SOLRELIO.Util.ILogger logger)
            : base(logger)
        {
			_Logger = logger;
        }
        #endregion

        #region Methods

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

			// Invalid hot items skip the write and route straight to the abort page.
			bool retVal = this.Controller.IsInValidHotItemsExist();

			if (retVal)
			{
				Wizard.RemoveAllPages();

				if (Wizard == null)
				{
					_Log.Error("EnterFrequencyOutputValue :: OnNext : Wizard is null.", LogType.FileOnly);
					return;
				}

				Wizard.AddMethodPage("BadStatusAbortPage");
				callback.Invoke();
				return;
			}

			// The edit page's FO_FIXED_VALUE item holds the user's entry. The same name is used as
			// the device item in the write.
			DataItem FOFixedvalue = this.Controller.GetItem("FO_FIXED_VALUE");
			if (FOFixedvalue == null || FOFixedvalue.UserValue == null)
			{
				_Log.Error("EnterFrequencyOutputValue: OnNext: foFixedvalue or foFixedvalue.UserValue is Null.", LogType.FileOnly);
				return;
			}

			Wizard.IsWidgetEnabled = false; // Disable Next/Finish/Back buttons
			ItemValueCollection itemValues = new ItemValueCollection();
			itemValues.Add(new ItemValue("FO_FIXED_VALUE", FOFixedvalue.UserValue));
			itemValues.Add(new ItemValue("FO_SIMULATE", 1));

			this.Controller.WriteAsync(new OperationContext() { OperationMode = OperationMode.Online, Priority = Priorities.Normal }, itemValues, delegate(WriteResponse writeResponse)
            {
                if (Controller == null || Wizard == null)
                {
                    return;
                }

                if (writeResponse == null || writeResponse.ResultCollection == null)
                {
                    _Log.Error("EnterFrequencyOutputValue::  OnNext: writeResponse or writeResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                if (StatusCode.IsError(writeResponse.Status))
                {
                    _Log.Error(string.Format("EnterFrequencyOutputValue: OnNext: Write is Failed : Response code : {0}", writeResponse.Status.Code), LogType.FileOnly);
                    Wizard.AddMethodPage("BadStatusAbortPage");

                }
                else
                {
					// On success every queued page is replaced by the result page, whose OnNext in
					// turn requeues the entry page.
					Wizard.RemoveAllPages();
					if (Wizard == null)
					{
						_Log.Error("EnterFrequencyOutputValue :: OnNext : Wizard is null.", LogType.FileOnly);
						return;
					}

					Wizard.AddMethodPage("FrequencyOutputResultPage");
                }

                // The callback runs on both the error path and the success path. Only the early
                // null guards return without advancing.
                callback.Invoke();
            });
        }
        #endregion
    }
}
