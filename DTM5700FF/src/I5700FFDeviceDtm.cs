/*
 * Declares the COM-visible dual interface through which COM clients reach this device DTM,
 * extending IDeviceDtm. Its wrapper members pass reads, writes and dialogs as strings; Read and
 * Write return an int and give their results and diagnostics through out strings. The other
 * members cover DTM and channel data, the frame container, audit trails, logging, request
 * cancellation, cache expiry and notifying the UI of events.
 */
using SOLRELIO.DTM;
using Jigfdt.Fdt100;
using System.Runtime.InteropServices;

namespace SOLRELIO.DTM5700FF
{
    [Guid("6D5D5DD2-DFFA-44B4-89BE-443B1C0A223D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface I5700FFDeviceDtm : IDeviceDtm
    {
        #region COM Wrapper API
        void RegisterActiveX(string invokeID, IDeviceDTMActiveXControl activeXCtrl);
        void UnRegisterActiveX(string invokeID);
        int Read(string context, string itemsToRead, out string result, out string diagInfo);        
        int Write(string context, string itemsToWrite, out string results, out string diagInfo);        
        string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton);
        #endregion COM Wrapper API

        #region COM Related API
        string GetDTMData(string parameterName, string extendedData = "");
        void SetDTMData(string parameterName, string value);
        string GetChannelData(string parameterPath, string protocolId, string channelName);
        bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML);
        IFdtContainer GetFrameContainer(); 
        bool StartAuditSequence();
        bool EndAuditSequence();
        void AuditTrailEvent(string logEntry);
        /// <summary>
        /// DTM5700FFLogger sends every log call here, passing the level name as logType.
        /// </summary>
        void Log(string logType, string message);
        void CancelRequests(string sessionID, bool ignoreWriteRequests = true);
        bool ExpireCache();
        bool ExpireCacheParameters(string parameters);
        void NotifyDTMEventToUI(string eventName, string eventParameter);
        #endregion COM Related API

    }
}
