/*
 * Fills a result table with stored run records read from the device's FRF data set. Enter reads
 * FRF_LAST_RUN_INDEX and starts UpdateResultTable at that index. Each pass writes FRF_DS_INDEX to
 * select a record, then reads the run count, LPO and RPO stiffness, abort code and abort state. It
 * writes these into table items whose names end in the current Count, steps the record index down
 * by one with wrap-around, and starts the next pass from inside the read callback. Count (the row)
 * and _LastRunNumberIndex (the record) are the state shared between passes, so only one write or
 * read is ever outstanding. When Count reaches _SampleSize, the delay text is hidden, the results
 * and table layout are shown, and Next is enabled. A failed write or read logs an error and ends
 * the chain, with Next never enabled.
 */
using System;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Client;
using SOLRELIO.Device;
using SOLRELIO.Core;
using SOLRELIO.UI;
using SOLRELIO.FoundationFieldbus;
using System.Resources;

namespace SOLRELIO.DTM5700FFBL
{
    public class ShowLast20ResultsOperation : MethodPage
    {
        #region Private Members

        /// <summary>
        /// Flag to ensure the result table is intialised
        /// with zero's only once.
        /// </summary>
        private bool _IsTableIntialized = false;
        
        /// <summary>
        /// Last 20 results count.
        /// </summary>
        private int Count = 0;

        /// <summary>
        /// The frf runcount index
        /// </summary>
        private int FRFRuncount = -1;

        /// <summary>
        /// frf Run index
        /// </summary>
        private int _Index = 0;

        /// <summary>
        /// The LastRun number index
        /// </summary>
        private int _LastRunNumberIndex = 0;

        /// <summary>
        /// Flag set when the run count is 20 or less.
        /// </summary>
        private bool IsIndexBelow20;

        /// <summary>
        /// Last N results to display.
        /// </summary>
        private int _SampleSize = 20;

        #endregion
        
        #region Constructor
        /// <summary>
        /// Intializes a new instance of the ShowLast20ResultsOperation class
        /// </summary>
        /// <param name="logger"></param>
        public ShowLast20ResultsOperation(ILogger logger)
            : base(logger)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Invokes when the method page is entered.
        /// </summary>
        public override void Enter()
        {
            // Base behaviour runs before the controller check.
            base.Enter();

            if (Controller == null)
            {
                return;
            }

            // The widget is enabled before any data arrives.
            Wizard.IsWidgetEnabled = true;
            
            ItemCollection collection = new ItemCollection();
            // The index of the most recent run, used as the starting record.
            collection.Add(new Item("FRF_LAST_RUN_INDEX"));
            
            Controller.ReadAsync(new OperationContext() 
            {
                Priority = Priorities.Normal 
            }, collection, (readresponse) =>
            {
                // Continues only when the reply carries a non-null FRF_LAST_RUN_INDEX. Otherwise
                // nothing else happens: the table is never filled and Next is not enabled.
                if (!(Controller == null || Wizard == null || readresponse == null || readresponse.ResultCollection == null ||
                        readresponse.ResultCollection.Contains("FRF_LAST_RUN_INDEX") == false ||
                        readresponse.ResultCollection["FRF_LAST_RUN_INDEX"].Value == null))
                {
                    // Convert.ToInt16 accepts numeric values and numeric strings in the range
                    // -32768 to 32767 and throws outside it.
                    _Index = Convert.ToInt16(readresponse.ResultCollection["FRF_LAST_RUN_INDEX"].Value);

                    // The lambda only returns. Completion shows up as Next being enabled at the
                    // end of the chain, not through this callback.
                    UpdateResultTable(UpdateResultCallback =>
                    {
                        if (Controller == null)
                        {
                            return;
                        }

                        return;
                    }, _Index);
                }
            });
        }

        #endregion

        #region private methods


        /// <summary>
        /// Updates the result table.
        /// </summary>
        /// <param name="resultCallBack">The callback.</param>
        /// <param name="lastRunNumber">The last run number.</param>
        private void UpdateResultTable(ResultCallback resultCallBack, int lastRunNumber)
        {
            // Checked on every pass, because each recursive call arrives from an asynchronous
            // callback.
            if (Controller == null || Wizard == null || Controller.Device == null || Controller.Device.ResourceProvider == null)
            {
                return;
            }

            // Record pointer for this pass. It is decremented after the row is filled and passed
            // to the next call.
            _LastRunNumberIndex = lastRunNumber;
            ItemValueCollection itemNameValueCollection = new ItemValueCollection();

            // Writing FRF_DS_INDEX selects which stored record the FRF_DS_* items report. The read
            // is issued only from the write's callback, so it follows the index just written.
            itemNameValueCollection.Add(new ItemValue("FRF_DS_INDEX", _LastRunNumberIndex));

            Controller.WriteAsync(new OperationContext() { Priority = Priorities.Normal }, itemNameValueCollection,
                delegate(WriteResponse writeresponse)
                {
                    // A failed write ends the chain. DelayMessage stays as it was and Next is
                    // never enabled.
                    if (Controller == null || Wizard == null || writeresponse == null || writeresponse.ResultCollection == null || 
                        writeresponse.ResultCollection.Contains("FRF_DS_INDEX") == false)
                    {
                        _Log.Error("ShowLast20ResultsOperation::UpdateResultTable: writeresponse is null");
                        return;
                    }

                    // FRF_RUN_COUNT is read on every pass together with the selected record's four
                    // values.
                    ItemCollection itemCollection = new ItemCollection();
                    itemCollection.Add(new Item("FRF_RUN_COUNT"));
                    itemCollection.Add(new Item("FRF_DS_LPO_STIFF"));
                    itemCollection.Add(new Item("FRF_DS_RPO_STIFF"));
                    itemCollection.Add(new Item("FRF_DS_ABORT_CODE"));
                    itemCollection.Add(new Item("FRF_DS_ABORT_STATE"));
                    
                    Controller.ReadAsync(new OperationContext() {Priority = Priorities.Normal },itemCollection,
                        delegate(ReadResponse readresponse)
                        {
                            // All five items must be present and non-null; a single missing value
                            // stops the whole table at this row.
                            if (Controller == null || Wizard == null || readresponse == null || readresponse.ResultCollection == null ||
                                readresponse.ResultCollection.Contains("FRF_RUN_COUNT") == false ||
                                readresponse.ResultCollection.Contains("FRF_DS_LPO_STIFF") == false ||
                                readresponse.ResultCollection.Contains("FRF_DS_RPO_STIFF") == false ||
                                readresponse.ResultCollection.Contains("FRF_DS_ABORT_CODE") == false ||
                                readresponse.ResultCollection["FRF_RUN_COUNT"].Value == null ||
                                readresponse.ResultCollection["FRF_DS_LPO_STIFF"].Value == null ||
                                readresponse.ResultCollection["FRF_DS_RPO_STIFF"].Value == null ||
                                readresponse.ResultCollection["FRF_DS_ABORT_CODE"].Value == null ||
                                readresponse.ResultCollection.Contains("FRF_DS_ABORT_STATE") == false ||
                                readresponse.ResultCollection["FRF_DS_ABORT_STATE"].Value == null)
                            {
                                _Log.Error("ShowLast20ResultsOperation::UpdateResultTable: readresponse is null");
                                return;
                            }
                            
                            // Convert.ToInt16 has the same range as for the last-run index.
                            FRFRuncount = Convert.ToInt16(readresponse.ResultCollection["FRF_RUN_COUNT"].Value);

                            // Runs only on the first pass. IsIndexBelow20 becomes true when the
                            // first run count is 20 or less, for example 12, and stays false for,
                            // say, 35.
                            if (!_IsTableIntialized)
                            {
                                _IsTableIntialized = true;
                                
                                if (FRFRuncount <= 20)
                                {
                                    IsIndexBelow20 = true;
                                }
                            }

                            // Row cells are addressed by prefix plus Count; for example, Count 3
                            // writes FCFVDatalog_RunNumber_BitX3.
                            SetValue("FCFVDatalog_RunNumber_BitX" + Count.ToString(), FRFRuncount);

                            // Checks for empty characters in the readed i/p and o/p values.
                            Single inputLPOValue, outputRPOValue;
                            // Single.TryParse uses the current culture and returns false for text
                            // that is not a number, leaving 0 in the out value.
                            Boolean resultInput = Single.TryParse(readresponse.ResultCollection["FRF_DS_LPO_STIFF"].Value.ToString(), out inputLPOValue);
                            Boolean resultOutput = Single.TryParse(readresponse.ResultCollection["FRF_DS_RPO_STIFF"].Value.ToString(), out outputRPOValue);

                            // Check for normalized value.
                            if ((resultInput && resultOutput) != false)
                            {
                                // Checks for expected format of result data.
                                string format = string.Format("{{0:N4}}", new object[0]);
                                // The format string is {0:N4}: four decimals with group
                                // separators, so 1234.5 becomes "1,234.5000" under an en-US
                                // culture.
                                object normalizedinputLPO = string.Format(format, inputLPOValue);
                                object normalizedoutputRPO = string.Format(format, outputRPOValue);

                                SetValue("FCFVDatalog_LPONormalizedData_BitX" + Count.ToString(), normalizedinputLPO);
                                SetValue("FCFVDatalog_RPONormalizedData_BitX" + Count.ToString(), normalizedoutputRPO);
                            }
                            else
                            {
                                // If either side fails to parse, both cells receive the raw values
                                // as read, even the one that did parse.
                                SetValue("FCFVDatalog_LPONormalizedData_BitX" + Count.ToString(), readresponse.ResultCollection["FRF_DS_LPO_STIFF"].Value);
                                SetValue("FCFVDatalog_RPONormalizedData_BitX" + Count.ToString(), readresponse.ResultCollection["FRF_DS_RPO_STIFF"].Value);
                            }
                            SetValue("FCFVDatalog_AbortCode_BitX" + Count.ToString(), readresponse.ResultCollection["FRF_DS_ABORT_CODE"].Value);

                            // Checks for invalid abort code.
                            Boolean isValidAbortCode =  false;
                            // The abort code is judged from the table item just written, not from
                            // the reply. If that item is not configured, the code counts as zero.
                            DataItem abortCodeData = Controller.GetItem
                                ("FCFVDatalog_AbortCode_BitX" + Count.ToString());
                            if (abortCodeData != null && abortCodeData.Value != null)
                            {
                                // Any non-zero abort code sets isValidAbortCode to true; zero or
                                // missing leaves it false.
                                if (Convert.ToInt16(abortCodeData.Value) == 0)
                                {
                                    isValidAbortCode = false;
                                }
                                else
                                {
                                    isValidAbortCode = true;
                                }
                            }

                            Int32 abortState;
                            // With a zero or missing abort code, the state cell comes from
                            // FRF_DS_ABORT_STATE.
                            if (!isValidAbortCode)
                            {
                                // If parsing fails, abortState is 0, so the raw text is written by
                                // the else branch below.
                                Int32.TryParse(readresponse.ResultCollection["FRF_DS_ABORT_STATE"].Value.ToString(), out abortState);
                                // For state 16 the stiffness decides the cell value. With LPO 1.2
                                // and RPO 0.8 the sum 2.0 is above zero and 0 is written. If both
                                // values fail to parse, the sum is 0 and "16" is written.
                                if (abortState == 16)
                                {
                                    Single leftStiffnessValue = resultInput ? inputLPOValue : 0;
                                    Single rightStiffnessValue = resultOutput ? outputRPOValue : 0;
                                    if ((leftStiffnessValue + rightStiffnessValue) > 0)
                                    {
                                        SetValue("FCFVDatalog_StateAtAbort_BitX" + Count.ToString(), 0);
                                    }
                                    else
                                    {
                                        SetValue("FCFVDatalog_StateAtAbort_BitX" + Count.ToString(), readresponse.ResultCollection["FRF_DS_ABORT_STATE"].Value.ToString());
                                    }
                                }
                                else
                                {
                                    SetValue("FCFVDatalog_StateAtAbort_BitX" + Count.ToString(), readresponse.ResultCollection["FRF_DS_ABORT_STATE"].Value.ToString());
                                }
                            }
                            else
                            {
                                // A non-zero abort code forces the state cell to 1, whatever
                                // FRF_DS_ABORT_STATE holds.
                                SetValue("FCFVDatalog_StateAtAbort_BitX" + Count.ToString(), 1);
                            }

                            // Passes run with Count 0 through 20. The pass with Count 20 fills its
                            // row and then finishes the table, so 21 rows are written, and
                            // SetValue drops any row items not present in the configuration.
                            if (Count < _SampleSize)
                            {
                                // Both branches step the index the same way, so IsIndexBelow20
                                // does not change the order in which records are read.
                                if (!IsIndexBelow20)
                                {
                                    // Records are visited in descending index order with wrap from
                                    // 0 to 19. Starting at 2 gives 2, 1, 0, 19, 18 and so on.
                                    _LastRunNumberIndex = _LastRunNumberIndex - 1;
                                    if (_LastRunNumberIndex < 0)
                                    {
                                        _LastRunNumberIndex = 19;
                                    }
                                }
                                else
                                {
                                    _LastRunNumberIndex = _LastRunNumberIndex - 1;
                                    if (_LastRunNumberIndex < 0)
                                    {
                                        _LastRunNumberIndex = 19;
                                    }
                                }
                                // The delay text stays visible while further passes are pending.
                                HideOrShowControl("DelayMessage", true);
                                // Incremented before the recursive call so that the next pass
                                // fills the next row.
                                Count++;
                                // The recursion happens inside the read callback, so the next
                                // write starts only after this read has answered.
                                UpdateResultTable(resultCallBack, _LastRunNumberIndex);
                            }
                            else
                            {
                                HideOrShowControl("DelayMessage", false);
                                // Results are revealed only once all passes have finished.
                                HideOrShowControl("MeterVerificationResults", true);
                                //Enable Table grid
                                IControl layout = Controller.GetControl("TableLayout");
                                // The layout may be any IControl; no StaticTextBlock cast is
                                // needed just to set visibility.
                                if (layout != null)
                                {
                                    layout.Visible = true;
                                }
                                // This is the only place on the page where Next is enabled.
                                Wizard.SetActionButtonState(MethodPageButtonState.Next);
                            }
                        });
                });
        }

        /// <summary>
        /// Set the value.
        /// </summary>
        /// <param name="parameterName">parameterName.</param>
        /// <param name="value">value.</param>
        private void SetValue(string parameterName, Object value)
        {
            // Items that are not in the configuration are skipped without any error.
            DataItem property1 = Controller.GetItem(parameterName);
            if (property1 != null)
            {
                // The value is pushed through SetDeviceValue in an ItemValueResult named after the
                // item. This needs a non-null Controller, which callers have already checked.
                property1.SetDeviceValue(new ItemValueResult
                {
                    Name = parameterName,
                    Value = value
                });
            }
        }

        /// <summary>
        /// Hide the control condition based.
        /// </summary>
        /// <param name="name">name.</param>
        /// <param name="status">status.</param>
        private void HideOrShowControl(string name, bool status)
        {
            // Unlike the mode-change pages, each failing lookup returns early instead of nesting
            // checks. Missing controls and non-StaticTextBlock controls are ignored.
            if (Controller == null)
            {
                return;
            }

            IControl control = Controller.GetControl(name);
            if (control == null)
            {
                return;
            }

            StaticTextBlock statictextBlock1 = control as StaticTextBlock;
            if (statictextBlock1 == null)
            {
                return;
            }

            statictextBlock1.Visible = status;
        }


        /// <summary>
        /// Update the label
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="message">message</param>
        private void UpdateLabel(string name, string message)
        {
            // Has no Controller check, so Controller must be non-null. Missing controls and
            // non-StaticTextBlock controls are ignored.
            IControl control = Controller.GetControl(name);
            if (control != null)
            {
                StaticTextBlock statictextBlock1 = control as StaticTextBlock;
                if (statictextBlock1 != null)
                {
                    statictextBlock1.SetLabelText(message);
                }
            }
        }

        #endregion
    }
}
