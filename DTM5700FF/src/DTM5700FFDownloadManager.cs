/*
 * Carries out a device download as a series of blocking steps on the caller's thread. Start first
 * reads the actual mode of both transducer blocks and refuses to go on when either one reads as
 * Auto. It then initializes, checks CanDownload, reads all device features and waits for them.
 * After that it walks the groups from GetDownloadItemsOrderMap, reading each group's values and
 * writing them back with an offline context while updating the status bar. Most exits report the
 * outcome through the DTM's OnDownloadFinished with the caller's invoke ID; a cancellation and an
 * initialize failure return without that call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using SOLRELIO.Data;
using SOLRELIO.DTM;
using SOLRELIO.Util;

namespace SOLRELIO.DTM5700FF
{  
    public class DTM5700FFDownloadManager : DownloadManager
    {
         public DTM5700FFDownloadManager(ILogger log) : base(log) { }
        
        public override void Start(CancellationToken cancelToken)
        {
            /// @design In StartDownload method, Read block mode values 
            //and show error if its in Auto
            string errorMessage = string.Empty;
            // The Read call fills both of these through ref, and the per-group reads in the loop
            // below reuse them.
            ItemValueResultCollection offlineValues = null;
            SOLRELIO.Common.DiagnosticInfoCollection diagInfo = null;
            ItemCollection offlineItems = new ItemCollection();
            // This gate read asks only for the two block-mode values; offlineItems is then reused
            // as the request list for each group.
            offlineItems.Add(new Item("measurement_tb_mode_blk_actual"));
            offlineItems.Add(new Item("device_tb_block_actual"));
            var result = _Dtm.Read(new SOLRELIO.Common.OperationContext(), offlineItems, ref offlineValues, ref diagInfo);
            // If this read does not succeed, the Auto-mode check is skipped and the download
            // carries on.
            if (SOLRELIO.Common.StatusCode.IsGood(result.Code))
            {
                foreach (ItemValueResult itemValue in offlineValues)
                {
                    if (itemValue != null && itemValue.Value != null)
                    {
                        // A value whose string form is "8" on either block stops the download. The
                        // error goes to the frame, the finish is reported as failed, and the
                        // manager is disposed before returning.
                        if ((itemValue.Name == "measurement_tb_mode_blk_actual")
                            && (itemValue.Value.ToString() == "8"))
                        {
                            errorMessage = "Transducer Measurement Block or Device Block is in Auto mode.";
                            _Dtm.ReportErrorToFrame(errorMessage);
                            _Dtm.OnDownloadFinished(_InvokeId, false);                            
                            Dispose();
                            return;
                        }
                        if ((itemValue.Name == "device_tb_block_actual")
                            && (itemValue.Value.ToString() == "8"))
                        {
                            errorMessage = "Transducer Measurement Block or Device Block is in Auto mode.";
                            _Dtm.ReportErrorToFrame(errorMessage);
                            _Dtm.OnDownloadFinished(_InvokeId, false);
                            Dispose();
                            return;
                        }
                    }
                }
            }

            // A failed Initialize only logs and disposes; no OnDownloadFinished call is made on
            // this path.
            bool isInitializeSuccess = Initialize(cancelToken);
            if (!isInitializeSuccess)
            {
                _Log.Error("DTMWPGDownloadManager::Start: Failed to Initialize download operation. Download Failed",SOLRELIO.Util.LogType.Application);
                Dispose();
                return;
            }

            bool canDownload = CanDownload();
            if (canDownload == false)
            {
                _Log.Error("DTMWPGDownloadManager::Start: canDownload is false, Download finished.", SOLRELIO.Util.LogType.Application);
                _Dtm.OnDownloadFinished(_InvokeId, false);
                Dispose();
                return;
            }

            bool isCancelPressed = false;
            // Every return after this point closes the status bar first.
            InitializeStatusBar();

            if (_Dtm == null || _Dtm.OnlineDevice == null)
            {
                _Log.Error("DTMWPGDownloadManager::Start:Failed to upload the data, Dtm or Device pointer is null", SOLRELIO.Util.LogType.Application);
                CloseStatusBar();
                _Dtm.OnUploadFinished(_InvokeId, false);
                return;
            }
            // The event is reset before ReadAll so that a signal left over from an earlier run
            // cannot release the wait below. WaitOne then blocks this thread, with no timeout,
            // until the event is set.
            if (_AllFeatureReadEvent != null)
            {
                _AllFeatureReadEvent.Reset();
            }
            // All features are read before the loop, which matches each item's IncludeIf condition
            // against the online device's features.
            if (Dtm.OnlineDevice.FeatureManager != null)
            {
                _Dtm.OnlineDevice.FeatureManager.AllFeaturesReadComplete += FeatureManager_OnAllFeaturesReadComplete;
                _Dtm.OnlineDevice.FeatureManager.ReadAll();
                if (_AllFeatureReadEvent != null)
                {
                    _AllFeatureReadEvent.WaitOne();
                }
            }
            if (isCancelPressed)
            {
                CloseStatusBar();
                return;
            }
            offlineItems.Clear();

            // Each inner list is one group that is read and written in a single call; _NoOfItems
            // and index count groups, not individual items.
            List<List<string>> downloadItems = GetDownloadItemsOrderMap();
            _NoOfItems = downloadItems.Count;
            int index = 0;
            short percentage = 1;
            var isDownloadFailed = false;
            _Log.Debug(string.Format("DTMWPGDownloadManager::Start: Number of items to download = {0}", _NoOfItems), SOLRELIO.Util.LogType.Application);

            // Cancellation and loss of the online connection are checked only between groups, so
            // neither one interrupts a group that is already in progress.
            foreach (List<string> listItem in downloadItems)
            {
                if (listItem == null)
                {
                    _Log.Error("DTMWPGDownloadManager::Start: downloadItems Pointer is null, doesn't Contain any items to Download.", SOLRELIO.Util.LogType.Application);
                    continue;
                }
                if (cancelToken.IsCancellationRequested)
                {
                    isCancelPressed = true;
                    _Log.Debug("DTMWPGDownloadManager::Start: Download operation cancelled by the user.", SOLRELIO.Util.LogType.Application);
                    break;
                }
                // A disconnect breaks out of the loop with isDownloadFailed set, and control still
                // reaches the final report below.
                if (Dtm.ConnectionStatus != CommunicationStatus.Online)
                {
                    isDownloadFailed = true;
                    _Log.Debug("DTMWPGDownloadManager::Start: Device disconnected. Download operation failed", SOLRELIO.Util.LogType.Application);
                    break;
                }
                if (listItem != null)
                {
                    StringBuilder itemNameList = new StringBuilder();
                    itemNameList.Append(@"Downloading ");
                    // includeResult applies to the whole group. The first item whose IncludeIf
                    // does not match ends the item loop, and the whole group is then skipped,
                    // including any items already added to offlineItems.
                    bool includeResult = true; // Default value is set to True(IncludeIf is blank);
                    offlineItems.Clear();
                    foreach (string uploadItemName in listItem)
                    {
                        if (string.IsNullOrEmpty(uploadItemName))
                        {
                            _Log.Error("DTMWPGDownloadManager::Start: uploadItemName doesn't contain item to Upload, uploadItemName Pointer is NULL", SOLRELIO.Util.LogType.Application);
                            continue;
                        }
                        var downloadItemDef = _Dtm.GetVariableDefinition(uploadItemName);
                        if (downloadItemDef == null)
                        {
                            _Log.Error("DTMWPGDownloadManager::Start: Failed to get VariableDefinition, downloadItemDef Pointer is NULL", SOLRELIO.Util.LogType.Application);
                            continue;
                        }
                        if (!string.IsNullOrEmpty(downloadItemDef.IncludeIf))
                        {
                            includeResult = _Dtm.OnlineDevice.IsFeatureSetMatch(downloadItemDef.IncludeIf);
                            if (!includeResult)
                            {
                                break;
                            }
                        }
                        itemNameList.Append(GetLocalizedString(downloadItemDef.Label));
                        offlineItems.Add(new Item(downloadItemDef.Name));
                        // Progress is computed from the groups finished before this one, so it
                        // stays the same for every item in a group. For example, the 4th of 12
                        // groups has index 3, and 3/12 = 0.25 gives a shown value of 25.
                        float percent_complete = (float)index / (float)_NoOfItems;
                        percentage = (short)(percent_complete * 100);
                        DisplayStatusBar(percentage, itemNameList.ToString());
                        // For a multi-item group the label is reset to the prefix after each
                        // display, so each status text names one item; a single-item group keeps
                        // its one label.
                        if (listItem.Count > 1)
                        {
                            itemNameList.Replace(itemNameList.ToString(), @"Downloading ");
                        }
                    }
                    // A skipped group still advances index, so it counts toward progress and
                    // toward the non-zero check after the loop.
                    if (!includeResult)
                    {
                        index++;
                    }
                    else
                    {
                        offlineValues.Clear();
                        // The group's values are read with a default context, then copied name for
                        // name into a write request; null results are left out.
                        var readOfflineResult = _Dtm.Read(new SOLRELIO.Common.OperationContext(), offlineItems, ref offlineValues, ref diagInfo);
                        if (SOLRELIO.Common.StatusCode.IsGood(readOfflineResult))
                        {
                            ItemValueCollection writeDataCollection = new ItemValueCollection();
                            ItemResultCollection writeDataResCollection = null;
                            foreach (var itemValue in offlineValues)
                            {
                                if (itemValue != null)
                                {
                                    var itemIden = new ItemValue() { Name = itemValue.Name, Value = itemValue.Value };
                                    writeDataCollection.Add(itemIden);
                                }
                            }
                            // The write is sent with an offline, high-priority context, unlike the
                            // read above.
                            SOLRELIO.Common.OperationContext opContext = new SOLRELIO.Common.OperationContext { Priority = SOLRELIO.Core.Priorities.High, OperationMode = SOLRELIO.Common.OperationMode.Offline };
                            readOfflineResult = _Dtm.Write(opContext, writeDataCollection, ref writeDataResCollection, ref diagInfo);
                            // A failed write marks the download as failed and sends the labels of
                            // every item in the group to the frame. The loop then moves on to the
                            // next group instead of stopping.
                            if (SOLRELIO.Common.StatusCode.IsError(readOfflineResult))
                            {
                                isDownloadFailed = true;
                                // If the DTM is being released, the status bar is closed, the
                                // finish is reported with true, and Start ends at once.
                                if (_Dtm.IsPrepareToReleaseCalled)
                                {
                                    CloseStatusBar();
                                    _Log.Debug(string.Format("DTMWPGDownloadManager::Start: Download operation completed. Number of items downloaded = {0}", index),SOLRELIO.Util.LogType.Application);
                                    _Dtm.OnDownloadFinished(_InvokeId, true);
                                    Dispose();
                                    return;
                                }
                                StringBuilder offlineNameList = new StringBuilder();
                                offlineNameList.AppendLine("Write Item Failed for the below Items.");
                                foreach (var itemValue in writeDataCollection)
                                {
                                    var itemdef = _Dtm.GetVariableDefinition(itemValue.Name);
                                    offlineNameList.AppendLine(GetLocalizedString(itemdef.Label));
                                }
                                _Dtm.ReportErrorToFrame(offlineNameList.ToString());
                            }

                        }
                        else
                        {
                            // A failed read is only logged. isDownloadFailed is left as it is, and
                            // index still advances.
                            var offlineNameList = new StringBuilder("Read Offline failed for the below Items.");
                            foreach (var itemValue in offlineItems)
                            {
                                var itemdef = _Dtm.GetVariableDefinition(itemValue.Name);
                                offlineNameList.AppendLine(GetLocalizedString(itemdef.Label));
                            }
                            _Log.Error($"DownloadHandler::Start: {offlineNameList.ToString()}", SOLRELIO.Util.LogType.Application);

                        }
                        // Increment the count
                        index++;
                    }    
                }
            }
            CloseStatusBar();

            // A cancelled download returns here without calling OnDownloadFinished.
            if (isCancelPressed)
            {
                return;
            }
            var isSuccess = true;
            // index counts every group that was reached, skipped ones included. Zero is reported
            // as "no items" and takes precedence over isDownloadFailed; for example, a disconnect
            // before the first group ends up here.
            if (index <= 0)
            {
                _Dtm.ReportErrorToFrame("No items to download, data exchange impossible!!!");
                _Log.Error("DownloadHandler::Start: No items to download, data exchange impossible!!!", SOLRELIO.Util.LogType.Application);
                isSuccess = false;
            }
            else if (isDownloadFailed)
            {
                _Log.Error("DownloadHandler::Start: download operation failed", SOLRELIO.Util.LogType.Application);
                isSuccess = false;
            }
            //invoke OnDownloadFinished.
            _Dtm.OnDownloadFinished(_InvokeId, isSuccess);
        }

        /// <summary>
        /// Returns the groups from the online device's data source in chronological order. If the
        /// DTM, its online device or the data source is null, it returns an empty list, so Start
        /// reaches no group and reports failure.
        /// </summary>
        protected List<List<string>> GetDownloadItemsOrderMap()
        {
            var downloadItems = new List<List<string>>();
            if (_Dtm == null || _Dtm.OnlineDevice == null || _Dtm.OnlineDevice.DataSource == null)
            {
                return downloadItems;
            }
            downloadItems = _Dtm.OnlineDevice.DataSource.GetDownloadItemsInChronologicalOrder();
            return downloadItems;
        }	 

    }
}
