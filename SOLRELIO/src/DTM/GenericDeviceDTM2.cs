/*
 * Acts as the COM business object the frame talks to: the frame calls SetEnvironment first, which
 * stores the system tag and container, creates the logger and then runs the derived class's
 * Initialize. After that, the connection, download, read, write and cache calls forward to
 * _DtmBase. Read and Write turn incoming XML text into typed collections, call the base and
 * serialize the results back. The audit trail and dialog calls use optional interfaces of the
 * stored container. Dispose releases the base, after which the calls that check for a null base
 * return false or Bad.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The COM business object that the frame creates. It keeps the frame's container and the
    /// DTM's named data, and hands device work to its DTM base, which a derived class creates in
    /// Initialize. Read and Write take and give XML text, as the user interface passes it.
    /// </summary>
    [ComVisible(true)]
    public abstract class GenericDeviceDTM2 : IDeviceDtm, IDisposable
    {
        protected string _DTMPath;
        protected ILogger _Log;
        /// <summary>
        /// Set only by a derived Initialize and cleared by Dispose; while it is null, the calls
        /// that check it return false, Bad or do nothing.
        /// </summary>
        protected DeviceDTMBase _DtmBase;
        protected string _SystemTag;
        protected IFdtContainer _Container;
        /// <summary>
        /// Holds the names SetDTMData stores for this instance; GetDTMData only reads it for names
        /// its switch does not answer itself.
        /// </summary>
        private readonly Dictionary<string, string> _DTMData = new Dictionary<string, string>();

        public string SystemTag { get { return _SystemTag; } }

        #region IDtm
        public bool SetEnvironment(string systemTag, IFdtContainer container)
        {
            _SystemTag = systemTag;
            _Container = container;
            // Runs before Initialize so that _Log exists when the catch below has to log an
            // Initialize failure.
            InitializeLogger();
            try
            {
                Initialize();
                return true;
            }
            catch (Exception ex)
            {
                // An exception from Initialize becomes a false return to the frame instead of
                // leaving this method.
                _Log.Exception("GenericDeviceDTM2::SetEnvironment: DTM initialization failed", ex, LogType.FileOnly);
                return false;
            }
        }

        public bool DownloadRequest(string invokeId)
        {
            // Returns false when Initialize has not created a base.
            return _DtmBase != null && _DtmBase.Download(invokeId);
        }

        public abstract string GetDocumentation(string functionCall);
        #endregion

        #region IDeviceDtm
        public bool Connect()
        {
            return _DtmBase != null && _DtmBase.Connect();
        }

        public void Disconnect()
        {
            if (_DtmBase != null)
            {
                _DtmBase.Disconnect();
            }
        }

        public void SetCommunication(IFdtCommunication communication)
        {
            // Unlike Connect and Disconnect, this does not check for a base, so it needs a
            // successful Initialize first.
            _DtmBase.SetCommunication(communication);
        }
        #endregion

        #region COM Wrapper API
        public void RegisterActiveX(string invokeID, IDeviceDTMActiveXControl activeXCtrl)
        {
            // Assigning through the indexer means a second registration under the same invoke ID
            // takes the place of the first.
            _DtmBase.ActiveXControlMap[invokeID] = activeXCtrl;
        }

        public void UnRegisterActiveX(string invokeID)
        {
            _DtmBase.ActiveXControlMap.Remove(invokeID);
        }

        public int Read(string context, string itemsToRead, out string result, out string diagInfo)
        {
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnostics = null;
            // Starts as Bad, so a missing base or unreadable input returns Bad's code, and the
            // null collections are serialized as they are.
            StatusCode status = StatusCode.Bad;
            // With `as`, input that does not deserialize to the expected type gives null, which
            // skips the read below.
            OperationContext operationContext = Serializer<OperationContext>.Deserialize(context) as OperationContext;
            ItemCollection items = Serializer<ItemCollection>.Deserialize(itemsToRead) as ItemCollection;
            if (_DtmBase != null && operationContext != null && items != null)
            {
                status = _DtmBase.Read(operationContext, items, ref values, ref diagnostics);
            }
            result = Serializer<ItemValueResultCollection>.Serialize(values);
            diagInfo = Serializer<DiagnosticInfoCollection>.Serialize(diagnostics);
            // The frame receives the numeric status code, not the StatusCode object.
            return (int)status.Code;
        }

        public int Write(string context, string itemsToWrite, out string results, out string diagInfo)
        {
            ItemResultCollection itemResults = null;
            DiagnosticInfoCollection diagnostics = null;
            // Same path as Read: Bad and null results unless the base, the context and the items
            // are all present.
            StatusCode status = StatusCode.Bad;
            OperationContext operationContext = Serializer<OperationContext>.Deserialize(context) as OperationContext;
            ItemValueCollection items = Serializer<ItemValueCollection>.Deserialize(itemsToWrite) as ItemValueCollection;
            if (_DtmBase != null && operationContext != null && items != null)
            {
                status = _DtmBase.Write(operationContext, items, ref itemResults, ref diagnostics);
            }
            results = Serializer<ItemResultCollection>.Serialize(itemResults);
            diagInfo = Serializer<DiagnosticInfoCollection>.Serialize(diagnostics);
            return (int)status.Code;
        }

        /// <summary>Asks the user through the frame; without a frame dialog the default button answers.</summary>
        public string ShowUserDialog(string msgType, string title, string msgContent, string msgButtons, string msgDefaultButton)
        {
            IFdtDialog dialog = _Container as IFdtDialog;
            return dialog == null ? msgDefaultButton : dialog.UserDialog(msgType, title, msgContent, msgButtons, msgDefaultButton);
        }
        #endregion

        #region COM Related API
        /// <summary>
        /// The DTM's named data: SystemTag and DtmState are its live state, ActiveXViewDefinition
        /// the view that the frame's function call (extendedData) opens, other names what
        /// SetDTMData stored, or extendedData when nothing is stored.
        /// </summary>
        public string GetDTMData(string parameterName, string extendedData = "")
        {
            switch (parameterName)
            {
                case "SystemTag":
                    return _SystemTag;
                case "DtmState":
                    // The state is ONLINE only when a base exists and reports Online; without a
                    // base it is UNKNOWN.
                    bool online = _DtmBase != null && _DtmBase.ConnectionStatus == CommunicationStatus.Online;
                    // The enum's integer value is returned as decimal text.
                    return ((int)(online ? DTMState.ONLINE : DTMState.UNKNOWN)).ToString();
                case "ActiveXViewDefinition":
                    return Serializer<ActiveXViewDefinition>.Serialize(ActiveXViewDefinition.FromFunctionCall(extendedData));
            }
            string value;
            // A name stored with SetDTMData wins; otherwise extendedData is returned, for example
            // GetDTMData("Foo", "x") gives "x" when nothing is stored under Foo. The three names
            // above can never come from the store.
            return _DTMData.TryGetValue(parameterName, out value) ? value : extendedData;
        }

        public void SetDTMData(string parameterName, string value)
        {
            // A repeated name overwrites the earlier value.
            _DTMData[parameterName] = value;
        }

        /// <summary>This DTM has no channels of its own.</summary>
        public string GetChannelData(string parameterPath, string protocolId, string channelName)
        {
            return null;
        }

        public bool SetChannelData(string parameterPath, string protocolId, string channelName, string channelParamXML)
        {
            return false;
        }

        public IFdtContainer GetFrameContainer()
        {
            return _Container;
        }

        public bool StartAuditSequence()
        {
            IFdtAuditTrail auditTrail = _Container as IFdtAuditTrail;
            // Returns false when the container does not offer IFdtAuditTrail; the sequence is
            // keyed by this DTM's system tag.
            return auditTrail != null && auditTrail.StartAuditTrailSequence(_SystemTag);
        }

        public bool EndAuditSequence()
        {
            IFdtAuditTrail auditTrail = _Container as IFdtAuditTrail;
            return auditTrail != null && auditTrail.EndAuditTrailSequence(_SystemTag);
        }

        public void AuditTrailEvent(string logEntry)
        {
            IFdtAuditTrail auditTrail = _Container as IFdtAuditTrail;
            if (auditTrail != null)
            {
                auditTrail.AuditTrailEvent(_SystemTag, logEntry);
            }
        }

        /// <summary>Logs a message from the user interface at the level it names.</summary>
        public void Log(string logType, string message)
        {
            // Any other type, including null or something like "Warning", is logged as an error.
            switch (logType)
            {
                case "Debug":
                case "EnterBlock":
                case "LeaveBlock":
                    _Log.Debug(message, LogType.FileOnly);
                    break;
                case "Info":
                    _Log.Info(message, LogType.FileOnly);
                    break;
                default:
                    _Log.Error(message, LogType.FileOnly);
                    break;
            }
        }

        /// <summary>Requests run to their end as they are made, so none is left to cancel.</summary>
        public void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
            _Log.Debug(string.Format("GenericDeviceDTM2::CancelRequests: no request of session {0} is pending", sessionID), LogType.FileOnly);
        }

        public bool ExpireCache()
        {
            // Passes null instead of a name list, unlike ExpireCacheParameters.
            return _DtmBase != null && _DtmBase.ExpireCache(null);
        }

        /// <summary>Drops the cached values of the parameters, given as a serialized list of names.</summary>
        public bool ExpireCacheParameters(string parameters)
        {
            List<string> names = Serializer<List<string>>.Deserialize(parameters) as List<string>;
            // Text that does not deserialize to a list of names returns false without touching the
            // cache.
            return _DtmBase != null && names != null && _DtmBase.ExpireCache(names);
        }

        /// <summary>
        /// A virtual no-op that derived classes may override.
        /// </summary>
        public virtual void NotifyDTMEventToUI(string eventName, string eventParameter)
        {
        }
        #endregion

        /// <summary>
        /// Called by SetEnvironment after InitializeLogger; an implementation is expected to set
        /// _DtmBase, and an exception it throws makes SetEnvironment return false.
        /// </summary>
        protected abstract void Initialize();

        protected abstract AssemblyPackageInformation GetPackageAssemblyInfo();

        /// <summary>
        /// Must set _Log: SetEnvironment's catch, Log and CancelRequests use it without a null
        /// check.
        /// </summary>
        protected abstract void InitializeLogger();

        public void Dispose()
        {
            if (_DtmBase != null)
            {
                // Nulling the field after disposing it makes a second Dispose do nothing.
                _DtmBase.Dispose();
                _DtmBase = null;
            }
        }
    }
}
