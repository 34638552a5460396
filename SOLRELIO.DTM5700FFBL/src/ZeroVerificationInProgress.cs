/*
 * Starts a zero verification on the device and shows its progress until the device reports
 * completion. Pressing Next writes VERIFY_ZERO = 1. After a successful write, the page hides the
 * static message, shows the percent text block, and hands that block and the wizard's callback to
 * FourSecondsDelay on a thread-pool thread. FourSecondsDelay reads VERIFY_PERCENT, updates the
 * text, and starts another pass from the read callback until the value reaches 100. It then waits
 * two seconds and invokes the callback to load the next page.
 */
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using SOLRELIO.Core;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;


namespace SOLRELIO.DTM5700FFBL
{
    public class ZeroVerificationInProgress : MethodPage
    {
        /// <summary>
        /// Becomes true after the first reading below 100; from then on FourSecondsDelay skips its
        /// four-second wait before reading.
        /// </summary>
        private bool isValue;  
        public ZeroVerificationInProgress(ILogger logger) : base(logger)
        {
        }

        public override void Enter()
        {
            // Only Next is enabled, so the verification starts from OnNext rather than on entry.
            Wizard.SetActionButtonState(MethodPageButtonState.Next);       
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // The single item written is VERIFY_ZERO with value 1; progress is then polled
            // separately through VERIFY_PERCENT.
            itemValueCollection.Add(new ItemValue("VERIFY_ZERO", 1));

            Controller.WriteAsync(new OperationContext() { Priority = Priorities.Low, OperationMode = OperationMode.Online }, itemValueCollection,
               new Delegates.DeviceWriteCallback((writeResponse) =>
                {
                    // The write completes asynchronously; if the page was torn down in the
                    // meantime, nothing is updated and callback is not called.
                    if (Controller == null || Wizard == null)
                        return;

                    if (writeResponse == null || writeResponse.ResultCollection == null)
                    {
                        _Log.Error("ZeroVerificationInProgress :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", new LogType());
                        return;
                    }

                    // A failed write adds BadStatusAbortPage and then calls callback, so the
                    // wizard moves to that page instead of staying here.
                    if (StatusCode.IsError(writeResponse.Status))
                    {
                        _Log.Error(string.Format("ZeroVerificationInProgress :: OnNext : Write is Failed, Response code : {0}", writeResponse.Status.Code), new LogType());
                        Wizard.AddMethodPage("BadStatusAbortPage");
                        callback();
                        return;
                    }

                    if (Controller != null && Wizard != null) //check if User Interrupt While Waiting for response
                    {
                        IControl controlZeroMsg = Controller.GetControl("ZeroVerificationMsg");

                        // The initial message is hidden before the percent block is shown; if it
                        // cannot be found, the method stops without logging and polling never
                        // starts.
                        if (controlZeroMsg != null) { controlZeroMsg.Visible = false; } else { return; }

                        IControl controlZeroPercentMsg = Controller.GetControl("ZeroVerificationZeroPercentMsg");

                        if (controlZeroPercentMsg == null)
                        {
                            _Log.Error("ZeroVerificationInProgress :: OnNext : Failed to get the ZeroVerificationZeroPercentMsg control", new LogType());
                            return;
                        }

                        StaticTextBlock zeroBlock;
                        zeroBlock = controlZeroPercentMsg as StaticTextBlock;

                        if (zeroBlock != null)
                        { zeroBlock.Visible = true; }
                        else
                        {
                            _Log.Error("ZeroVerificationInProgress :: OnNext : Failed to typeCast zeroBlock control as StaticTextBlock", new LogType());
                            return;
                        }

                        {
                            // Polling runs on a thread-pool thread because FourSecondsDelay blocks
                            // with Thread.Sleep. The block and callback travel in an object array,
                            // with the block at index 0 and the callback at index 1, which is the
                            // order FourSecondsDelay reads them in.
                            ThreadPool.QueueUserWorkItem(new WaitCallback((state) =>
                            {
                                FourSecondsDelay(new object[] { zeroBlock, callback });
                            }));
                        }
                    }

                }));
        }

        /// <summary>
        /// Reads the percent complete and either shows it and polls again, or shows 100 % and moves
        /// on; only calls made while isValue is false wait four seconds before reading.
        /// </summary>
        private void FourSecondsDelay(object State)
        {
            if (!isValue)
            {
                System.Threading.Thread.Sleep(4000);
            }

            if (Controller != null && Wizard != null) //check if User Interrupt While Waiting for response
            {
                ItemCollection ColElements = new ItemCollection();
                ColElements.Add(new Item("VERIFY_PERCENT"));
                // Each pass issues one asynchronous read of VERIFY_PERCENT, and the next pass is
                // started only from this read's callback.
                Controller.ReadAsync(new OperationContext() { Priority = Priorities.Low, OperationMode = OperationMode.Online }, ColElements,
                        new Delegates.DeviceReadCallback((readresponse) =>
                        {
                            if (Controller == null || Wizard == null || Controller.Device == null)
                                return;

                            if (readresponse == null || readresponse.ResultCollection == null)
                            {
                                _Log.Error("ZeroVerificationInProgress :: FourSecondsDelay : readresponse or  readresponse.ResultCollection is Null.", new LogType());
                                return;
                            }

                            if (StatusCode.IsError(readresponse.Status))
                            {
                                _Log.Error(string.Format("ZeroVerificationInProgress :: FourSecondsDelay : Read is Failed, Response code : {0}", readresponse.Status.Code), new LogType());
                                return;
                            }

                            float zeroPercentValue = 0;

                            // The value is converted through its string form, so text that is not
                            // a number ends polling with only a log entry, leaving the last shown
                            // percentage on screen.
                            if (!float.TryParse(((readresponse.ResultCollection["VERIFY_PERCENT"]).Value).ToString(), out zeroPercentValue))
                            {
                                _Log.Error(string.Format("ZeroVerificationInProgress :: FourSecondsDelay : Failed to Convert the Value {0}", (readresponse.ResultCollection["VERIFY_PERCENT"]).Value), new LogType());
                                return;
                            }

                            object[] stateArray = State as object[];


                            // State must be the two-element array built in OnNext; index 1 is read
                            // only once the value reaches 100.
                            if (Controller == null || stateArray == null || stateArray.Length <= 0)
                            {
                                _Log.Error("ZeroVerificationInProgress :: FourSecondsDelay : array or array.Length is Null", new LogType());
                                return;
                            }

                            StaticTextBlock zeroBlockControl = stateArray[0] as StaticTextBlock;

                            if (zeroBlockControl == null)
                            {
                                _Log.Error("ZeroVerificationInProgress :: FourSecondsDelay : Failed to get StaticTextBlock control from array", new LogType());
                                return;
                            }

                            StringBuilder zeroMessageText = new StringBuilder("Zero Verification is in progress: {0} % complete.");

                            // Any value below 100 counts as unfinished, including zero and
                            // negatives. For example, 42.5 is shown as 42.50000 % and another read
                            // follows, while 100 or more is shown as 100 % and ends the loop.
                            if (zeroPercentValue < 100 || zeroPercentValue <= 0)
                            {
                                isValue = true;
                                zeroMessageText.Clear();
                                zeroMessageText.AppendFormat("Zero Verification is in progress: {0:0.00000} % complete.", zeroPercentValue);

                                if (!string.IsNullOrEmpty(zeroMessageText.ToString()))
                                {
                                    zeroBlockControl.txtStaticText.Text = zeroMessageText.ToString();
                                }

                                // Starts the next pass; because isValue is now set, it reads again
                                // without the four-second wait.
                                FourSecondsDelay(State);
                            }
                            else
                            {
                                zeroMessageText.Clear();
                                zeroMessageText.AppendFormat("Zero Verification is in progress: 100 % complete.");

                                if (!string.IsNullOrEmpty(zeroMessageText.ToString()))
                                {
                                    zeroBlockControl.txtStaticText.Text = zeroMessageText.ToString();
                                }

                                LoadNextCallback loadNextCallback = stateArray[1] as LoadNextCallback;

                                if (loadNextCallback != null && Controller != null && Wizard != null)
                                {
                                    // The two-second pause keeps the 100 % text visible before the
                                    // next page loads, blocking the thread that runs this read
                                    // callback.
                                    System.Threading.Thread.Sleep(2000);
                                    loadNextCallback();
                                    return;
                                }
                                return;
                            }
                        }));
            }
        }
    }
}
