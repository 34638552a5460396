/*
 * Follows a running zero calibration and reports its outcome. Enter needs an integer-parsable
 * value under the shared "XdError" object. It then polls ZERO_IN_PROGRESS through ReadXdError
 * until the value is no longer "1". On a good status it queues AutoZero5SecondsDelay on the thread
 * pool, which reads the standard deviation, offset and failure value, shows the success or failure
 * layout, and records a failure under "calibFailed". OnNext uses "calibFailed" and "blockmodeVal"
 * to choose between taking the block out of service, returning it to auto, or finishing directly.
 * Each device-reply handler stops if Controller or Wizard has become null.
 */
namespace SOLRELIO.DTM5700FFBL
{
    using System;
    using System.Linq;
    using SOLRELIO.Controls;
    using SOLRELIO.UI;
    using SOLRELIO.Device;
    using SOLRELIO.Data;
    using SOLRELIO.Common;
    using SOLRELIO.Client;
    using SOLRELIO.Delegates;
    using SOLRELIO.Util;
    using SOLRELIO.Core;
    using System.Threading;
    using System.Windows.Threading;

    public class ZeroCalibrationStatus : MethodPage
    {
       #region Private Variables

        /// <summary>
        /// Signature of the callback that ReadXdError invokes with the final read response once the
        /// zero is no longer in progress.
        /// </summary>
        public delegate void ReadResultCallback(ReadResponse response);

        int reTries = 0;
        /// <summary>
        /// Handed to each ChangeBlockModeStatus created in OnNext; logging in this class goes
        /// through _Log.
        /// </summary>
        ILogger _Logger = null;
        #endregion

        #region Constructor

       /// <summary>
       ///  method to intilaize bleanket class
       /// </summary>
       /// <param name="logger"></param>
        public ZeroCalibrationStatus(ILogger logger)
            : base(logger)
        {
            // Keeps the constructor's logger for the block mode changes in OnNext.
            _Logger = logger;
        }
        #endregion

        #region Public Methods
       /// <summary>
       ///  Overridden method which comes from base class.
       ///  used for initializing or loading the values when wizard start.
       /// </summary>
        public override void Enter()
        {
            // If controller is null, do nothing
            if (Controller == null || Wizard == null)
            {
                return;
            }
            string xdError = "XdError";
            // Only Cancel is offered while the calibration runs; AutoZero5SecondsDelay switches to
            // Back once results are shown.
            Wizard.SetActionButtonState(MethodPageButtonState.Cancel);
            object xdErrorObject = Controller.GetObject(xdError);
            // XdError must have been stored by an earlier page; without it, Enter logs and returns
            // without reading the device.
            if (xdErrorObject == null)
            {
                _Log.Error("ZeroCalibrationStatus :: Enter : xdError object is Null", LogType.FileOnly);
                return;
            }
            Int32 xdErrorVal = 0;
            // If xdErrorObject is not parsable, log and do nothing
            if (!Int32.TryParse(xdErrorObject.ToString(), out xdErrorVal))
            {
                // A value that does not parse as an integer, for example "abc", also stops Enter
                // before any read.
                _Log.Error(String.Format("ZeroCalibrationStatus :: Enter : Failed to convert the object {0}", xdErrorObject), LogType.FileOnly);
                return;
            }
            ItemCollection items = new ItemCollection();
            // To check the Zero in progress
            items.Add(new Item("ZERO_IN_PROGRESS"));
            // ReadXdError re-reads until ZERO_IN_PROGRESS is no longer "1", so this delegate runs
            // once the device has finished the zero. If any read in that chain fails or lacks a
            // value, the chain ends with a log entry and this delegate never runs.
            this.ReadXdError(items, delegate(ReadResponse readStatusResult)
            {
                // If controller is null, do nothing
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                // readStatusResult cannot be null here because ReadXdError checks the response
                // before invoking this delegate.
                if (StatusCode.IsGood(readStatusResult.Status))
                {
                    {
                        // Reading the results runs on a thread-pool thread rather than inside the
                        // read reply; the state argument is not used by AutoZero5SecondsDelay.
                        System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(this.AutoZero5SecondsDelay));
                    }
                }
                else
                {
                    _Log.Error(String.Format("ZeroCalibrationStatus :: Enter : Read is Failed , ReadStatusResult response code {0}", readStatusResult.Status.Code), LogType.FileOnly);
                }
            });
        }

       /// <summary>
       ///  overridden method whcih comes from base class.
       ///  used for do actions before navigating to next page.
       /// </summary>
       /// <param name="callback"></param>
        public override void OnNext(LoadNextCallback callback)
        {
            // If controller is null, do nothing
            if (Controller == null)
            {
                // Returns without calling the callback, so the wizard does not advance.
                return;
            }

            //Removing the abort method
            Wizard.RemoveAbortMethod("ReturnToAutoMode");

            // One helper instance serves whichever mode change is chosen below.
            ChangeBlockModeStatus changeBlockModeStatus = new ChangeBlockModeStatus(Controller, _Logger);
            object calibFailedObject = Controller.GetObject("calibFailed");
            object bulckModeObject = Controller.GetObject("blockmodeVal");
            // A recorded calibration failure takes precedence over a saved block mode. The block
            // is put out of service, and the wizard goes to MethodCompletePage on success or to
            // CancelPage on failure.
            if (calibFailedObject != null)
            {
                if (changeBlockModeStatus != null)
                    changeBlockModeStatus.ChangeToOOSMode(delegate(bool resultCallback)
                    {
                        // If controller is null, do nothing
                        if (Controller == null || Wizard == null)
                        {
                            return;
                        }
                        if (resultCallback)
                        {
                            Wizard.AddMethodPage("MethodCompletePage");
                            callback();
                        }
                        else
                        {
                            Wizard.AddMethodPage("CancelPage");
                            callback();
                        }
                    }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                    EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
            }
            else
            {
                // With no failure recorded, a present blockmodeVal means an earlier page found the
                // block in auto mode, so the block is returned to auto.
                if (bulckModeObject != null)
                {
                    // The completion text replaces the status layout before the asynchronous mode
                    // change begins.
                    HideOrShowControl("ZeroCalibStatusLayout", false);
                    HideOrShowControl("ZeroCalibComplete", true);
                    if (changeBlockModeStatus != null)
                        changeBlockModeStatus.ChangeToAutoServiceMode(delegate(bool resultCallback)
                        {
                            // If controller is null, do nothing
                            if (Controller == null || Wizard == null)
                            {
                                return;
                            }
                            if (resultCallback)
                            {
                                Wizard.AddMethodPage("MethodCompletePage");
                                callback();

                            }
                            else
                            {
                                // The method still ends, but on a page reporting that auto mode
                                // could not be set.
                                Wizard.AddMethodPage("NotAbleToSetAutoPage");
                                callback();
                            }
                        }, EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBTargetParam).ToString(),
                        EnumUtility.GetEnumDescription(DeviceBlockConfigParam.MeasurementTBActualParam).ToString());
                }
                else
                {
                    // The block mode was never changed, so the method completes without touching
                    // the device.
                    Wizard.AddMethodPage("MethodCompletePage");
                    callback();
                }
            }
        }

        #endregion

        #region Private Methods

       /// <summary>
       ///  method to check zero calibration xderror 
       /// </summary>
       /// <param name="itemcollection"></param>
       /// <param name="readResult"></param>
        private void ReadXdError(ItemCollection itemcollection, ReadResultCallback readResult)
        {
            // If controller is null, do nothing
            if (Controller == null || Wizard == null)
            {
                // Returns without invoking readResult, which ends the caller's chain.
                return;
            }
            // Each pass issues one online read of the given items in the controller's current
            // session.
            Controller.ReadAsync(new OperationContext()
            {
                SessionID = Controller.SessionID,
                OperationMode = OperationMode.Online
            }, itemcollection, delegate(ReadResponse readResponse)
            {
                // If controller is null, do nothing
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                // A missing response or result collection ends the poll with only a log entry;
                // readResult is not called.
                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("ZeroCalibrationStatus :: ReadXdError : readResponse or  readResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // An error status likewise stops the poll without calling readResult.
                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(String.Format("ZeroCalibrationStatus :: ReadXdError : Read is Failed , Response code : {0}", readResponse.Status.Code), LogType.FileOnly);
                    return;
                }
                // The item is looked up by name, so the collection passed in must contain
                // ZERO_IN_PROGRESS.
                ItemValueResult xdErrorResult = readResponse.ResultCollection.Where(RC => RC.Name == "ZERO_IN_PROGRESS").FirstOrDefault();
                if (xdErrorResult == null || (xdErrorResult.Value == null))
                {
                    _Log.Error("ZeroCalibrationStatus :: ReadXdError : itemValueResult or  itemValueResult.Value is Null.", LogType.FileOnly);
                    return;
                }
                // The string form is compared. A value of 1 issues another read; any other value,
                // such as 0, hands the response to readResult. The next read starts directly from
                // this reply handler, with no wait and no count limit.
                if (xdErrorResult.Value.ToString() == "1")
                {
                    this.ReadXdError(itemcollection, readResult);
                }
                else
                {
                    readResult(readResponse);
                }
            });
        }

       /// <summary>
       ///  method to hide or show the corresponding dyanmic control.
       /// </summary>
       /// <param name="name"></param>
       /// <param name="status"></param>
        private void HideOrShowControl(String name, Boolean status)
        {
            // Sets Visible on any control type, not only StaticTextBlock, so non-text controls can
            // also be shown or hidden by name.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                IControl staticBlocktemp = control;
                if (staticBlocktemp != null)
                {
                    staticBlocktemp.Visible = status;
                }
            }
        }

        /// <summary>
        /// Reads the zero standard deviation, zero offset and zero failure values
        /// after the zero calibration has completed and shows the result.
        /// </summary>
        private void AutoZero5SecondsDelay(object State)
        {
            // If controller is null, do nothing
            if (Controller == null || Wizard == null)
            {
                _Log.Error("ZeroCalibrationStatus :: AutoZero5SecondsDelay : Controller or Wizard is Null.", LogType.FileOnly);
                return;
            }
            // If controller is null, do nothing
            if (Controller == null || Wizard == null)
            {
                _Log.Error("ZeroCalibrationStatus :: AutoZero5SecondsDelay : Controller or Wizard is Null.", LogType.FileOnly);
                return;
            }
            // All three calibration results are requested in one read.
            ItemCollection item = new ItemCollection();
            // To read the zero calibration results
            item.Add(new Item("ZERO_STD_DEV"));
            item.Add(new Item("ZERO_OFFSET"));
            item.Add(new Item("ZERO_FAILCM_VAULE"));
            Controller.ReadAsync(new OperationContext()
            {
                SessionID = Controller.SessionID,
                OperationMode = OperationMode.Online
            }, item, delegate(ReadResponse resultResponse)
            {
                // If controller is null, do nothing
                if (Controller == null || Wizard == null)
                {
                    return;
                }
                if (resultResponse == null || resultResponse.ResultCollection == null)
                {
                    _Log.Error("ZeroCalibrationStatus :: Enter : resultResponse or  resultResponse.ResultCollection is Null.", LogType.FileOnly);
                    return;
                }
                // On a read error the progress layout stays and the buttons are not changed.
                if (StatusCode.IsError(resultResponse.Status))
                {
                    _Log.Error(String.Format("ZeroCalibrationStatus :: Enter : Read is Failed , Response code : {0}", resultResponse.Status.Code), LogType.FileOnly);
                    return;
                }
                // The failure value decides the branch, so it must be present even when the zero
                // succeeded.
                ItemValueResult failCMVResult = resultResponse.ResultCollection.Where(RC => RC.Name == "ZERO_FAILCM_VAULE").FirstOrDefault();
                if (failCMVResult == null || (failCMVResult.Value == null))
                {
                    _Log.Error("ZeroCalibrationStatus :: Enter : errorResult or errorResult.Value is Null.", LogType.FileOnly);
                    return;
                }
                // The failure value is compared as text after formatting to five decimals, so
                // anything that rounds to zero counts as success. For example, 0.000004 formats as
                // "0.00000" and takes the success branch, while 0.00002 formats as "0.00002" and
                // takes the failure branch. Both sides are formatted with the same culture.
                String flowVal = String.Format("{0:0.00000}", failCMVResult.Value);
                if (flowVal != String.Format("{0:0.00000}", 0f))
                {
                    //Failed Text Display
                    String flowValString = String.Format("Zero Failed Value = {0}", flowVal);
                    if (String.IsNullOrEmpty(flowValString))
                    {
                        _Log.Error("ZeroCalibrationStatus :: Enter : flowValString is Null or Empty", LogType.FileOnly);
                        return;
                    }
                    // The failure text is written into the ZeroTimeText control.
                    IControl control8 = Controller.GetControl("ZeroTimeText");
                    if (control8 == null)
                    {
                        _Log.Error("ZeroCalibrationStatus :: Enter : Failed to get the control ZeroTimeText", LogType.FileOnly);
                        return;
                    }
                    // check that the auto zero was not aborted
                    object calibAbort = Controller.GetObject("AutoZeroAborted");
                    // AutoZeroAborted is stored by ReturnToAutoModePage and AbortKeepModeOSSPage.
                    // When it is present, the results are dropped and the page is left unchanged.
                    if (calibAbort == null)
                    {
                        // calibFailed is recorded only when ZeroTimeText is a StaticTextBlock;
                        // otherwise OnNext treats the run as successful.
                        StaticTextBlock staticBlock8Temp = control8 as StaticTextBlock;
                        if (staticBlock8Temp != null)
                        {
                            staticBlock8Temp.SetLabelText(flowValString);
                            // to track the Failed and progress adding 1 or 0 as we have only two pages(progess and failed) 
                            Controller.SetObject("calibFailed", 1);
                        }
                        // The failure layout replaces the progress layout, and Back becomes
                        // available.
                        HideOrShowControl("ProgressLayout", false);
                        HideOrShowControl("CalibrationCompleteLayout2", true);
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                    }
                }
                else
                {
                    // The success branch needs both values; if either is missing, nothing is shown
                    // and the progress layout remains.
                    ItemValueResult stdDevResult = resultResponse.ResultCollection.Where(RC => RC.Name == "ZERO_STD_DEV").FirstOrDefault();
                    ItemValueResult offsetResult = resultResponse.ResultCollection.Where(RC => RC.Name == "ZERO_OFFSET").FirstOrDefault();
                    if (stdDevResult == null || (stdDevResult.Value == null) || offsetResult == null || (offsetResult.Value == null))
                    {
                        _Log.Error("ZeroCalibrationStatus :: Enter : stdDevResult or stdDevResult.Value or offsetResult or offsetResult.Value is Null.", LogType.FileOnly);
                        return;
                    }
                    // Both values are shown to five decimals in microseconds, for example an
                    // offset of 0.0123 becomes "Zero Offset : 0.01230 µs".
                    String stdValString = String.Format("Standard Deviation : {0:0.00000} µs", stdDevResult.Value);
                    String offValString = String.Format("Zero Offset : {0:0.00000} µs", offsetResult.Value);


                    if (String.IsNullOrEmpty(stdValString) || String.IsNullOrEmpty(offValString))
                    {
                        _Log.Error("ZeroCalibrationStatus :: Enter : stdValString or offValString is Null or Empty", LogType.FileOnly);
                        return;
                    }
                    // Standard deviation and offset go into two separate text controls.
                    IControl control11 = Controller.GetControl("StandardDevText");
                    IControl control12 = Controller.GetControl("ZeroOffsetText");
                    if (control11 == null || control12 == null)
                    {
                        _Log.Error("ZeroCalibrationStatus :: Enter : Failed to get the control StandardDevText or ZeroOffsetText", LogType.FileOnly);
                        return;
                    }
                    // check that the auto zero was not aborted
                    object calibAbort = Controller.GetObject("AutoZeroAborted");
                    // As in the failure branch, an aborted zero leaves the page unchanged.
                    if (calibAbort == null)
                    {
                        StaticTextBlock staticBlock11Temp = control11 as StaticTextBlock;
                        StaticTextBlock staticBlock12Temp = control12 as StaticTextBlock;
                        // The texts are set only if both controls are StaticTextBlocks, but the
                        // layout switch below happens either way.
                        if (staticBlock11Temp != null && staticBlock12Temp != null)
                        {
                            staticBlock11Temp.SetLabelText(stdValString);
                            staticBlock12Temp.SetLabelText(offValString);
                        }
                        HideOrShowControl("ProgressLayout", false);
                        HideOrShowControl("CalibrationCompleteLayout1", true);
                        // Back replaces Cancel once the results are on screen.
                        Wizard.SetActionButtonState(MethodPageButtonState.Back);
                    }
                }
            });
        }
        #endregion
    }
}
