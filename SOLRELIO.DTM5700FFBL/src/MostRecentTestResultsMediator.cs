/*
 * Loads the most recent test results from the device and switches the display to them. Initialize
 * reads FRF_LAST_RUN_INDEX and writes that value to FRF_DS_INDEX. Only after the write succeeds
 * does it call ReadSMVItems, which reads seven result items, chooses a failed or aborted layout,
 * copies each value into the controller's data items, and swaps Layoutt1 for Layoutt2. The three
 * operations are chained through callbacks on one ItemCollection, so each step starts only when
 * the previous one reports success, and any failure stops the chain with a log entry.
 */
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Controls;
using SOLRELIO.DeviceUI.Mediators;
using SOLRELIO.Util;
using SOLRELIO.UI;
using SOLRELIO.Client;
using SOLRELIO.Data;

namespace SOLRELIO.DTM5700FFBL
{
    public class MostRecentTestResultsMediator : WidgetMediatorBase
    {
        public MostRecentTestResultsMediator(string name, IWidgetController dataConfiguration, ILogger logger)
           : base(name, dataConfiguration, logger)
        {
            _Log = logger;
        }

        /// <summary>
        /// Both requests use the controller's current SessionID in online mode. Each callback
        /// checks the controller and its Device again before using them.
        /// </summary>
        public override void Initialize()
        {
            if (_WidgetController == null || _WidgetController.Device == null)
            {
                _Log.Error("MostRecentTestResultsMediator :: Initialize : _WidgetController or _WidgetController.Device is Null");
                return;
            }

            SOLRELIO.Data.ItemCollection itemsToRead = new SOLRELIO.Data.ItemCollection();
            // ReadSMVItems reuses this collection, clearing and refilling it for the second read.
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_LAST_RUN_INDEX"));

            _WidgetController.ReadAsync(new OperationContext() { SessionID = _WidgetController.SessionID, OperationMode = OperationMode.Online }, itemsToRead, (readResult) =>
                {
                    if (_WidgetController == null || _WidgetController.Device == null)
                    {
                        _Log.Error("MostRecentTestResultsMediator :: Initialize : _WidgetController or _WidgetController.Device is Null");
                        return;
                    }

                    if (readResult == null || readResult.ResultCollection == null)
                    {
                        _Log.Error("MostRecentTestResultsMediator :: Initialize : readResult or readResult.ResultCollection is Null.");
                        return;
                    }

                    // The result is matched by name. A missing entry or a null value ends the
                    // chain before the status code is examined.
                    SOLRELIO.Data.ItemValueResult frfLastRunIndexResult = readResult.ResultCollection.Where(RC => RC.Name == "FRF_LAST_RUN_INDEX").FirstOrDefault();
                    if (frfLastRunIndexResult == null || frfLastRunIndexResult.Value == null)
                    {
                        _Log.Error("MostRecentTestResultsMediator :: Initialize : Response resultcollection value is null");
                        return;
                    }

                    if (StatusCode.IsError(readResult.Status.Code))
                    {
                        _Log.Error(string.Format("MostRecentTestResultsMediator :: Initialize : Read is Failed, Response code : {0}", readResult.Status.Code));
                        return;
                    }

                    SOLRELIO.Data.ItemValueCollection currentItem = new SOLRELIO.Data.ItemValueCollection();
                    // The Value object from the read result is passed as is to FRF_DS_INDEX, with
                    // no parsing or range check.
                    currentItem.Add(new SOLRELIO.Data.ItemValue("FRF_DS_INDEX", frfLastRunIndexResult.Value));

                    _WidgetController.WriteAsync(new OperationContext() { SessionID = _WidgetController.SessionID, OperationMode = OperationMode.Online }, currentItem, (writeResponse) =>
                    {
                        if (_WidgetController == null || _WidgetController.Device == null)
                        {
                            _Log.Error("MostRecentTestResultsMediator :: Initialize : _WidgetController or _WidgetController.Device is Null");
                            return;
                        }

                        if (writeResponse == null || writeResponse.ResultCollection == null)
                        {
                            _Log.Error("MostRecentTestResultsMediator :: Initialize : Response status is Bad");
                            return;
                        }

                        if (StatusCode.IsError(writeResponse.Status.Code))
                        {
                            _Log.Error(string.Format("MostRecentTestResultsMediator :: Initialize : Read is Failed, Response code : {0}", writeResponse.Status.Code));
                            return;
                        }

                        // ReadSMVItems runs only after a successful write, so a failed write
                        // leaves the result items and layouts untouched.
                        ReadSMVItems(itemsToRead);
                    });
                });
        }

        /// <summary>
        /// Clears the passed collection before refilling it, so the caller's items are replaced.
        /// The read uses the controller's session in online mode.
        /// </summary>
        public void ReadSMVItems(SOLRELIO.Data.ItemCollection itemsToRead)
        {

            itemsToRead.Clear();
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_DS_TIME"));
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_RUN_COUNT"));
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_STIFFNESS_LIMIT"));
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_DS_LPO_STIFF"));
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_DS_RPO_STIFF"));
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_MV_ABORTCODE"));
            itemsToRead.Add(new SOLRELIO.Data.Item("FRF_MV_FAILED"));


            _WidgetController.ReadAsync(new OperationContext() { SessionID = _WidgetController.SessionID, OperationMode = OperationMode.Online }, itemsToRead, (readResponse) =>
            {
                if (_WidgetController == null || _WidgetController.Device == null)
                {
                    _Log.Error("MostRecentTestResultsMediator :: ReadSMVItems : _WidgetController or _WidgetController.Device is Null");
                    return;
                }

                if (readResponse == null || readResponse.ResultCollection == null)
                {
                    _Log.Error("MostRecentTestResultsMediator :: ReadSMVItems : readresponse or  readresponse.ResultCollection is Null.");
                    return;
                }

                // Both status items must have values before the status code is checked, because
                // the layout choice below needs both of them.
                if (readResponse.ResultCollection["FRF_MV_FAILED"].Value == null || readResponse.ResultCollection["FRF_MV_ABORTCODE"].Value == null)
                {
                    _Log.Error("MostRecentTestResultsMediator :: ReadSMVItems : FRF_MV_FAILED or FRF_MV_ABORTCODE Value is Null.");
                    return;
                }

                if (StatusCode.IsError(readResponse.Status))
                {
                    _Log.Error(string.Format("MostRecentTestResultsMediator :: ReadSMVItems : Read is Failed, Response code : {0}", readResponse.Status.Code));
                    return;
                }

                var results = readResponse.ResultCollection;
                byte failedVal = 0;
                // FRF_MV_FAILED must parse as a byte and FRF_MV_ABORTCODE as a ushort. Text such
                // as "256" or "-1" fails, and the method returns before any layout or data item is
                // updated.
                if (!byte.TryParse(results["FRF_MV_FAILED"].Value.ToString(), out failedVal))
                {
                    _Log.Error(string.Format("MostRecentTestResultsMediator :: ReadSMVItems : Failed to convert FRF MV FAILED value {0} ", results["FRF_MV_FAILED"].Value.ToString()));
                    return;
                }

                ushort abortCode = 0;
                if (!ushort.TryParse(results["FRF_MV_ABORTCODE"].Value.ToString(), out abortCode))
                {
                    _Log.Error(string.Format("MostRecentTestResultsMediator :: ReadSMVItems : Failed to convert FRF MV ABORTCODE value {0} ", results["FRF_MV_ABORTCODE"].Value.ToString()));
                    return;
                }

                // A failed flag of 1 takes precedence: with failedVal 1 and abortCode 7, only
                // FailedLayout is shown. With failedVal 0 and abortCode 7, AbortedLayout is shown.
                // With both at 0, none of the three layouts changes, so GoodLayout stays as it
                // was.
                if (failedVal == 1)
                {
                    HideOrShowControl("GoodLayout", false);
                    HideOrShowControl("AbortedLayout", false);
                    HideOrShowControl("FailedLayout", true);
                }
                else if (abortCode != 0)
                {
                    HideOrShowControl("GoodLayout", false);
                    HideOrShowControl("FailedLayout", false);
                    HideOrShowControl("AbortedLayout", true);
                }

                // Every returned result is pushed into the controller's data item of the same name
                // with SetDeviceValue. Results without a matching data item are skipped.
                foreach (SOLRELIO.Data.ItemValueResult itemValue in readResponse.ResultCollection)
                {
                    if (itemValue != null && _WidgetController != null)
                    {
                        DataItem dataItem = _WidgetController.GetItem(itemValue.Name);
                        if (dataItem != null)
                        {
                            dataItem.SetDeviceValue(itemValue);
                        }
                    }
                }

                // This runs only after all checks pass, so any earlier return leaves Layoutt1 and
                // Layoutt2 as they were.
                HideOrShowControl("Layoutt1", false);
                HideOrShowControl("Layoutt2", true);
            });
        }

        /// <summary>
        /// Does not check _WidgetController itself; every call in this class comes from a callback
        /// that has just confirmed it. Missing names and controls other than StackLayout are
        /// ignored.
        /// </summary>
        public void HideOrShowControl(string name, bool status)
        {
            var control = _WidgetController.GetControl(name);
            if (control != null)
            {
                var stkLayOut = control as StackLayout;
                if (stkLayOut != null)
                {
                    stkLayOut.Visible = status;
                }
            }
        }
    }
}
