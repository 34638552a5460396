/*
 * Switches a block's mode by writing a target mode value, polling the actual-mode item until the
 * device reports that mode, and reporting the outcome through a caller-supplied callback.
 * ChangeToOOSMode writes DTM5700FFConstants.ModeOOS to targetName, and ChangeToAutoServiceMode
 * writes ModeAuto. On a successful write they store actualName and the callback in shared fields
 * and start a 3-second timer. The timer handler stops and disposes the timer, then calls the
 * matching Verify method, which reads actualName repeatedly until the value matches or the shared
 * counter reaches 100. Because _ActualName, _CallBack and count are instance fields, a second mode
 * change started before the first finishes replaces the stored name and callback.
 */
using System;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using System.Timers;

namespace SOLRELIO.DTM5700FFBL
{
    public class ChangeBlockModeStatus
    {
        private IWidgetController _Controller;
        private ILogger _Log;
        /// <summary>
        /// Set after a successful write; names the item the Verify methods read.
        /// </summary>
        private String _ActualName = string.Empty;
        public delegate void ResultCallback(bool response);
        /// <summary>
        /// Incremented on each read that returns the wrong mode; polling stops once it reaches 100.
        /// Both Verify methods share it.
        /// </summary>
        private int count;
        System.Timers.Timer ChangeToOOSMode_Timer;
        System.Timers.Timer ChangeToAutoMode_Timer;
        /// <summary>
        /// Callback of the mode change in progress, called from the timer path with the final
        /// result.
        /// </summary>
        ResultCallback _CallBack;

        public ChangeBlockModeStatus(IWidgetController _controller, ILogger logger)
        {
            _Controller = _controller;
            _Log = logger;
        }

        /// <summary>
        /// Calls callback(false) at once when the controller or logger is missing, and from the
        /// write response when the write fails or targetName has an error status. Success or a
        /// timed-out verification is reported later from the timer path.
        /// </summary>
        public void ChangeToOOSMode(ResultCallback callback, string targetName, string actualName)
        {
            if (_Controller == null || _Log == null)
            {
                callback(false);
                return;
            }

            ItemValueCollection wcollection = new ItemValueCollection();
            wcollection.Add(new ItemValue(targetName, DTM5700FFConstants.ModeOOS));
            _Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, wcollection, (writeReponse) =>
            {
                if (writeReponse == null || writeReponse.ResultCollection == null || !writeReponse.ResultCollection.Contains(targetName) || StatusCode.IsError(writeReponse.ResultCollection[targetName].StatusCode))
                {
                    callback(false);
                    return;
                }
                // The Elapsed handler stops and disposes this timer on its first tick, so the
                // device gets one 3000 ms delay before the first verification read.
                ChangeToOOSMode_Timer = new System.Timers.Timer();
                ChangeToOOSMode_Timer.Interval = 3000;
                ChangeToOOSMode_Timer.Enabled = true;
                ChangeToOOSMode_Timer.Start();
                ChangeToOOSMode_Timer.Elapsed += ChangeToOOSMode_Timer_Elapsed;
                _ActualName = actualName;
                _CallBack = callback;
            });
        }
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so _CallBack is invoked off
        /// the UI thread.
        /// </summary>
        private void ChangeToOOSMode_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ChangeToOOSMode_Timer.Stop();
            ChangeToOOSMode_Timer.Dispose();
            ChangeToOOSMode_Timer = null;
            VerifyOOSMode((resultCallback) =>
            {
                // If the controller has become null by the time verification ends, the result is
                // dropped and _CallBack is never called.
                if (_Controller == null)
                {
                    return;
                }
                if (!resultCallback)
                {
                    _CallBack(false);
                    return;
                }
                _CallBack(true);
            });
        }
        /// <summary>
        /// Each read that returns a different value increments count and issues another read from
        /// inside the response callback, with no delay between reads. Example: starting from count
        /// 0, the 100th mismatching read raises count to 100 and reports false, so a fresh instance
        /// makes at most 100 reads.
        /// </summary>
        private void VerifyOOSMode(ResultCallback resultCallBack)
        {
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item(_ActualName));
            if (_Controller == null)
            {
                resultCallBack(false);
                return;
            }
            _Controller.ReadAsync(new OperationContext() { Priority = Priorities.Normal }, itemCollection, (readResponse) =>
            {
                // A failed read, a missing item, an error status or a null value ends polling at
                // once with false rather than retrying.
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains(_ActualName) || StatusCode.IsError(readResponse.ResultCollection[_ActualName].StatusCode) || readResponse.ResultCollection[_ActualName].Value == null)
                {
                    resultCallBack(false);
                    return;
                }

                int value = 0;
                bool retVal = Int32.TryParse(readResponse.ResultCollection[_ActualName].Value.ToString(), out value);
                if (!retVal)
                {
                    _Log.Error("ChangeBlockModeStatus::VerifyDeviceTBModeOOS:Failed to parse the Block instance value, returning false", LogType.FileOnly);
                    resultCallBack(false);
                    return;
                }

                // A match reports true without touching count.
                if (value == DTM5700FFConstants.ModeOOS)
                {
                    resultCallBack(true);
                    return;
                }
                count++;
                if (count < 100)
                {
                    VerifyOOSMode(resultCallBack);
                    return;
                }
                resultCallBack(false);
            });
        }
        /// <summary>
        /// Follows the same flow as ChangeToOOSMode but writes ModeAuto; here the name and callback
        /// are stored before the timer is created.
        /// </summary>
        public void ChangeToAutoServiceMode(ResultCallback callback, string targetName, string actualName)
        {
            if (_Controller == null || _Log == null)
            {
                callback(false);
                return;
            }

            ItemValueCollection wcollection = new ItemValueCollection();
            wcollection.Add(new ItemValue(targetName, DTM5700FFConstants.ModeAuto));
            _Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, wcollection, (writeReponse) =>
            {
                if (writeReponse == null || writeReponse.ResultCollection == null || !writeReponse.ResultCollection.Contains(targetName) || StatusCode.IsError(writeReponse.ResultCollection[targetName].StatusCode))
                {
                    callback(false);
                    return;
                }
                _ActualName = actualName;
                _CallBack = callback;
                ChangeToAutoMode_Timer = new System.Timers.Timer();
                ChangeToAutoMode_Timer.Interval = 3000;
                ChangeToAutoMode_Timer.Enabled = true;
                ChangeToAutoMode_Timer.Start();
                ChangeToAutoMode_Timer.Elapsed += ChangeToAutoMode_Timer_Elapsed;
            });
        }
        private void ChangeToAutoMode_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ChangeToAutoMode_Timer.Stop();
            ChangeToAutoMode_Timer.Dispose();
            ChangeToAutoMode_Timer = null;
            VerifyAutoMode((resultCallback) =>
            {
                if (_Controller == null)
                {
                    return;
                }
                if (!resultCallback)
                {
                    _CallBack(false);
                    return;
                }
                _CallBack(true);
            });
        }
        /// <summary>
        /// Mirrors VerifyOOSMode but compares against ModeAuto, and uses the same count field.
        /// </summary>
        private void VerifyAutoMode(ResultCallback resultCallBack)
        {
            ItemCollection itemCollection = new ItemCollection();
            itemCollection.Add(new Item(_ActualName));
            if (_Controller == null)
            {
                resultCallBack(false);
                return;
            }
            _Controller.ReadAsync(new OperationContext() { Priority = Priorities.Normal }, itemCollection, (readResponse) =>
            {
                if (readResponse == null || readResponse.ResultCollection == null || !readResponse.ResultCollection.Contains(_ActualName) || StatusCode.IsError(readResponse.ResultCollection[_ActualName].StatusCode) || readResponse.ResultCollection[_ActualName].Value == null)
                {
                    resultCallBack(false);
                    return;
                }

                int value = 0;
                bool retVal = Int32.TryParse(readResponse.ResultCollection[_ActualName].Value.ToString(), out value);
                if (!retVal)
                {
                    _Log.Error("ChangeBlockModeStatus::VerifyDeviceTBModeOOS:Failed to parse the Block instance value, returning false", LogType.FileOnly);
                    resultCallBack(false);
                    return;
                }

                if (value == DTM5700FFConstants.ModeAuto)
                {
                    resultCallBack(true);
                    return;
                }
                count++;
                if (count < 100)
                {
                    VerifyAutoMode(resultCallBack);
                    return;
                }
                resultCallBack(false);
            });
        }
    }
}
