/*
 * Validates the zero time the user entered on this wizard page and, if it is in range, writes it
 * to the device as ZERO_TIME before moving on. OnNext first diverts to the abort page if the
 * controller reports invalid hot items. It then reads and parses the entered value. A value
 * outside 5 to 300 clears the entry and routes to an invalid-time page; any other value is written
 * asynchronously. The write callback picks the next page: the abort page on an error status, or
 * the zero calibration page. Each branch that adds a page invokes the wizard callback so the
 * wizard loads that page.
 */
using System;
using SOLRELIO.Controls;
using SOLRELIO.Core;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Util;
using SOLRELIO.Device;
using SOLRELIO.UI;

namespace SOLRELIO.DTM5700FFBL
{
    public class EnterZeroTime : MethodPage
    {
        #region "constructor"
        /// <summary>
        /// Only passes the logger to the base page; the class keeps no state of its own.
        /// </summary>
        public EnterZeroTime(ILogger logger)
            : base(logger)
        #endregion
        {
        }

        public override void OnNext(LoadNextCallback callback)
        {
            if (Controller == null)
                return;

            Boolean inValidHotItemsExist = Controller.IsInValidHotItemsExist();
            if (inValidHotItemsExist)
            {
                // The queued pages are cleared so the abort page added next is the only one that
                // follows.
                Wizard.RemoveAllPages();
                if (Wizard == null)
                {
                    _Log.Error("EnterZeroTime :: OnNext : Wizard is null.", LogType.Application);
                    return;
                }
                Wizard.AddMethodPage("BadStatusAbortPage");
                callback.Invoke();
                return;
            }

            DataItem dataItem = Controller.GetItem("ZERO_TIME");
            if (dataItem == null || dataItem.UserValue == null)
            {
                _Log.Error("EnterZeroTime :: OnNext : DataItem or DataItem.UserValue is Null.", LogType.Application);
                return;
            }

            UInt32 userSelectedTime = 0;
            // The user value is converted through its string form, so a negative number, a decimal
            // such as "5.5" or plain text fails here and the method returns without advancing.
            if (!UInt32.TryParse(dataItem.UserValue.ToString(), out userSelectedTime))
            {
                _Log.Error(String.Format("EnterZeroTime :: OnNext : Failed to convert the Value {0}", dataItem.UserValue), LogType.Application);
                return;
            }

            // Both bounds are inclusive: 5 and 300 are accepted, while 4 and 301 go to the invalid
            // page and the entered value is cleared.
            if (userSelectedTime < 5 || userSelectedTime > 300)
            {
                Controller.ClearHotItem("ZERO_TIME");
                Wizard.AddMethodPage("ZeroTimeInvalid");
                callback.Invoke();
                return;
            }

            // The accepted time is kept in the controller's object store under the key "XdError"
            // for later code to read.
            Controller.SetObject("XdError", userSelectedTime);
            // Widgets are disabled while the asynchronous write is in flight.
            Wizard.IsWidgetEnabled = false;

            ItemValueCollection itemcol = new ItemValueCollection();
            itemcol.Add(new ItemValue("ZERO_TIME", userSelectedTime));
            Controller.WriteAsync(new OperationContext() { Priority = Priorities.High, OperationMode = OperationMode.Online },
                    itemcol, new SOLRELIO.Delegates.DeviceWriteCallback(delegate(WriteResponse writeResponse)
                    {
                        // The page may have been torn down before the write completed; in that
                        // case nothing more is done.
                        if (Controller == null || Wizard == null)
                            return;

                        // A missing response or result collection is only logged, and the wizard
                        // is not advanced.
                        if (writeResponse == null || writeResponse.ResultCollection == null)
                        {
                            _Log.Error("EnterZeroTime :: OnNext : writeResponse or  writeResponse.ResultCollection is Null.", LogType.Application);
                            return;
                        }

                        if (StatusCode.IsError(writeResponse.Status))
                        {
                            _Log.Error(String.Format("EnterZeroTime :: OnNext : Write is Failed ,Response code : {0}", writeResponse.Status.Code), LogType.Application);
                            Wizard.AddMethodPage("BadStatusAbortPage");
                            callback.Invoke();
                            return;
                        }

                        Wizard.AddMethodPage("ZeroCalibrationPage");
                        callback.Invoke();
                    }));
        }
    }
}
