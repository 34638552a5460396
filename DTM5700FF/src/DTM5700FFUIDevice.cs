/*
 * Acts as a client device that hands UI-side work to a DTM business object held in DtmBO: reads,
 * writes, cache expiry, request cancellation, user dialogs, popups, method overlays and
 * audit-trail events. Typed collections and contexts travel to the DTM as serialized strings, and
 * the replies are deserialized back into typed collections. In online mode, Initialize creates a
 * change-counter manager and loads its data from the DTM under the "ChangeCounterMap" key. Dispose
 * writes that data back under the same key before it drops the DTM reference. For this reason
 * DtmBO must be assigned before Initialize runs online, and the device must be disposed while the
 * DTM is still reachable. Popups and method overlays open only when the DTM's "DtmState" value
 * parses to ONLINE.
 */
using SOLRELIO.DTM;
using SOLRELIO.Common;
using SOLRELIO.DTM.Parsers;
using SOLRELIO.Device;
using SOLRELIO.Data;
using SOLRELIO.UI;
using SOLRELIO.Util;
using System.Collections.Generic;

namespace SOLRELIO.DTM5700FF
{
    /// <summary>
    /// Keeps no device state of its own apart from the DTM reference; the logger, overlay
    /// callbacks, resource provider, package and change manager all come from ClientDevice.
    /// </summary>
    public class DTM5700FFUIDevice : ClientDevice
    {
        //fields
        private I5700FFDeviceDtm _DtmBO;

        //properties
        public I5700FFDeviceDtm DtmBO { get { return _DtmBO; } set { _DtmBO = value; } }

        /// <summary>
        /// Passes everything to the base class. DtmBO is not set here, so a caller must assign it
        /// separately before it is used.
        /// </summary>
        public DTM5700FFUIDevice(DeviceDefinition deviceDefiniton, IDPIContainer solrelioContainer) : base(deviceDefiniton, solrelioContainer)
        {

        }

        public override bool Initialize()
        {
            bool result = false;

            // The base initialization must succeed first. If it fails, this returns false before
            // any change-counter manager is created.
            result = base.Initialize();
            if (!result)
            {
                _Log.Error("DTM5700FFUIDevice:Initialize:Failed to initialize ClientUIDevice, returning false", LogType.FileOnly);
                return result;
            }

            // Only online mode creates and loads the change-counter manager. In other modes the
            // method just returns the base result.
            if (OperationMode == OperationMode.Online)
            {
                _ConfigChangeManager = new DTM5700FFChangeCounterConfig(this, 10, _Log);

                if (_ConfigChangeManager == null)
                {
                    _Log.Error("DTM5700FFUIDevice::Initialize: Failed to initialize the ClientDevice, unable to create configChangeManager instance.",
                    LogType.FileOnly);
                    return result;
                }

                // The manager is registered with the base device before its data is loaded.
                InitializeConfigChangeManager(_ConfigChangeManager);

                //get the change counter data 
                string configData = _DtmBO.GetDTMData("ChangeCounterMap", string.Empty);
                // Loads the change-counter map that the DTM kept from an earlier session. Dispose
                // writes it back under the same key.
                _ConfigChangeManager.SetConfigurationData(configData);
            }

            // Reaching here means the base initialization succeeded, so this returns true.
            return result;
        }

        /// <summary>
        /// Only the OBSERVER user level counts as an observer; every other level returns false.
        /// </summary>
        public override bool IsObserver()
        {
            if (UserLevel == UserLevel.OBSERVER)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Passes the session id and flag straight to the DTM. By default, write requests are
        /// excluded from cancellation.
        /// </summary>
        public override void CancelRequests(string sessionID, bool ignoreWriteRequests = true)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM5700FFUIDevice::CancelRequests: Failed to cancel the requests, _DtmBo pointer is null", LogType.FileOnly);
                return;
            }

            _DtmBO.CancelRequests(sessionID, ignoreWriteRequests);
        }

        public override bool ExpireCache()
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM5700FFUIDevice::ExpireCachedParameters: Failed to expire the cache parameters, _DtmBo pointer is null",
                    LogType.FileOnly);
                return false;
            }

            return _DtmBO.ExpireCache();
        }

        /// <summary>
        /// The parameter names are serialized before the null check on DtmBO, so a failed
        /// serialization is logged and reported first.
        /// </summary>
        public override bool ExpireCacheParameters(List<string> parameters)
        {
            bool result = false;

            string operationContextData = Serializer<List<string>>.Serialize(parameters);
            if (string.IsNullOrEmpty(operationContextData))
            {
                _Log.Error("DTM5700FFUIDevice::ExpireCachedParameters: Failed to expire the cache parameters, " + 
                    "unable to serialize the list of parameters", LogType.FileOnly);
                return result;
            }

            if (_DtmBO == null)
            {
                _Log.Error("DTM5700FFUIDevice::ExpireCachedParameters: Failed to expire the cache parameters, _DtmBo pointer is null", LogType.FileOnly);
                return false;
            }

            // The DTM receives the serialized list and its success flag is returned unchanged.
            result = _DtmBO.ExpireCacheParameters(operationContextData); 
            return result;
        }

        public override void LaunchPopup(string popupName)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM5700FFUIDevice::LaunchPopup: dtmBo is null.failed to Launch overlay.", LogType.FileOnly);
                return;
            }

            // Both the DTM and the overlay callback must exist, otherwise nothing is shown.
            if (_ShowOverlay == null)
            {
                _Log.Error("DTM5700FFUIDevice::LaunchPopup: Failed to load ShowOverlay event.", LogType.FileOnly);
                return;
            }

            string currentState =_DtmBO.GetDTMData("DtmState", "");
            int state = 1;
            DTMState dtmState = DTMState.UNKNOWN;

            // A non-numeric state string leaves dtmState as UNKNOWN. For example, an empty reply
            // is logged as an error, then also logged as "current dtm state is UNKNOWN", and no
            // popup opens.
            if (int.TryParse(currentState, out state))
            {
                dtmState = (DTMState)state;
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice::LaunchPopup:Failed to get dtmstate.", LogType.FileOnly);
            }

            // Popups open only in the ONLINE state; any other state is just logged at info level.
            if (dtmState == DTMState.ONLINE)
            {
                _ShowOverlay(popupName);
            }
            else
            {
                _Log.Info(string.Format("DTM5700FFUIDevice::LaunchPopup:current dtm state is {0}", dtmState),
                LogType.FileOnly);
            }
            
        }

        public override void LaunchMethod(string methodName)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM5700FFUIDevice::LaunchMethod: dtmBo is null.failed to Launch method overlay.", LogType.FileOnly);
                return;
            }

            if (_ShowMethodOverlay == null)
            {
                _Log.Error("DTM5700FFUIDevice::LaunchMethod: methodOverlay is null.failed to Launch method overlay.", LogType.FileOnly);
                return;
            }

            string currentState = _DtmBO.GetDTMData("DtmState", "");
            int state = 1;
            DTMState dtmState = DTMState.UNKNOWN;

            // Uses the same state parsing as LaunchPopup, so an unparsable state blocks the method
            // overlay in the same way.
            if (int.TryParse(currentState, out state))
            {
                dtmState = (DTMState)state;
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice::LaunchMethod:Failed to get dtmstate.", LogType.FileOnly);
            }

            if (dtmState == DTMState.ONLINE)
            {
                _ShowMethodOverlay(methodName);
                // Marks a method as running by storing "True" (bool.ToString). OnOverlayClosed
                // resets it to "False" when the overlay closes.
                _DtmBO.SetDTMData("MethodProgress", true.ToString());
            }
            else
            {
                _Log.Info(string.Format("DTM5700FFUIDevice::LaunchMethod:current dtm state is {0}", dtmState),
                LogType.FileOnly);
            }

        }

        public override void OnOverlayClosed(object sender)
        {
            if (_DtmBO != null)
            {
                // Clears the method-progress flag set by LaunchMethod. This runs on every overlay
                // close, including popups that never set it.
                _DtmBO.SetDTMData("MethodProgress", false.ToString());
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice :: OnOverlayClosed : dtmBo is null. failed to set method progress", LogType.FileOnly);
            }
        }

        public override void LogAuditTrailVaraibleEvents(List<VariableAuditTrailData> auditTrailCollection)
        {
            if (_DtmBO == null)
            {
                _Log.Error("DTM5700FFUIDevice :: LogAuditTrailVaraibleEvent : dtmBo is null. Failed to load audit trail",LogType.FileOnly);
                return;
            }

            // A null collection aborts. An empty list goes on to build and send an audit stream
            // that has no variable events.
            if (auditTrailCollection == null)
            {
                _Log.Error("DTM5700FFUIDevice :: LogAuditTrailVaraibleEvent : auditTrailCollection is empty",
                    LogType.FileOnly);
                return;
            }


            string schemaPath = _DtmBO.GetDTMData("SchemaPath", "");
            VariableAuditTrail variableAuditTrail = new VariableAuditTrail(schemaPath, _Package, _Log);

            // The resource file name is read from the DTM, passed "GetVariableAuditTrail" as the
            // second argument, and then used to load the audit-trail template.
            string resourceFile = _DtmBO.GetDTMData("ResourceFileName", "GetVariableAuditTrail");
            bool successLoad = variableAuditTrail.LoadFromFile(resourceFile);
            // If the template fails to load, no audit event is sent and nothing is logged.
            if (successLoad)
            {
                foreach (VariableAuditTrailData auditTrail in auditTrailCollection)
                {
                    // Adds each entry in collection order, with the old and new values turned to
                    // text through ToString.
                    variableAuditTrail.AddVariableEvent(auditTrail.VariableName,
                        auditTrail.OldValue.ToString(),
                        auditTrail.NewValue.ToString());
                }

                string AuditStream = variableAuditTrail.Build();
                // The built audit stream is handed to the DTM as one string.
                _DtmBO.AuditTrailEvent(AuditStream);
            }

           
        }

        protected override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            // Stays Bad, with both outputs null, unless the DTM call is reached.
            StatusCode result = StatusCode.Bad;
            values = null;
            diagnosticInfoCollection = null;

            //serialize input parameters
            string dataList = Serializer<ItemCollection>.Serialize(itemsToRead);
            string operationContext = Serializer<OperationContext>.Serialize(context);
            // Any failed serialization or a missing DTM returns Bad before anything is sent.
            if (string.IsNullOrEmpty(dataList) || string.IsNullOrEmpty(operationContext) || _DtmBO == null)
            {
                _Log.Error("DTM5700FFUIDevice::Read: Serialization Failed, DtmBO or dataList and operationContext pointers are NULL, Returning Bad StatusCode",
                    LogType.FileOnly);
                return result;
            }

            string serializedValues = string.Empty;
            string serializedDiagnostics = string.Empty;


            // The DTM returns a numeric status that is cast to StatusCode. The values and
            // diagnostics are then deserialized separately, so a good status can still come with
            // null outputs.
            result =(StatusCode) _DtmBO.Read(operationContext, dataList, out serializedValues, out serializedDiagnostics);
            object deserialisedObject = Serializer<ItemValueResultCollection>.Deserialize(serializedValues);
            // A null deserialization result fails the type check, so values is set to null and the
            // failure is logged.
            if (deserialisedObject is ItemValueResultCollection)
            {
                values = deserialisedObject as ItemValueResultCollection;
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice::Read: Failed to Deserialize the replyData, Values attribute Contains NULL data", 
                    LogType.FileOnly);
                values = null;
            }

            deserialisedObject = Serializer<DiagnosticInfoCollection>.Deserialize(serializedDiagnostics);
            if (deserialisedObject is DiagnosticInfoCollection)
            {
                diagnosticInfoCollection = deserialisedObject as DiagnosticInfoCollection;
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice::Read: Failed to Deserialize the replyData, diagnosticInfo attribute Contains NULL data", 
                    LogType.FileOnly);
                diagnosticInfoCollection = null;
            }


            return result;

        }

        protected override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection resultCollection, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode result = StatusCode.Bad;
            resultCollection = null;
            diagnosticInfoCollection = null;

            //Serializing data collection
            string operationData = Serializer<OperationContext>.Serialize(context);
            string dataList = Serializer<ItemValueCollection>.Serialize(itemsToWrite);

            // Unlike Read, a serialization failure here returns Bad without writing to the log.
            if (string.IsNullOrEmpty(operationData) || string.IsNullOrEmpty(dataList))
            {
                return result;
            }

            string serializedValues = string.Empty;
            string serializedDiagnostics = string.Empty;

            
            // Sends the serialized context and item values to the DTM. Its status is returned
            // whatever the result of deserializing the replies.
            result =(StatusCode) _DtmBO.Write(operationData, dataList, out serializedValues, out serializedDiagnostics);

            object deserailisedData = Serializer<ItemResultCollection>.Deserialize(serializedValues);
            if (deserailisedData is ItemResultCollection)
            {
                resultCollection = deserailisedData as ItemResultCollection;
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice::Write: Failed to Deserialize the writeResults",
                    LogType.FileOnly);
            }

            // Diagnostics are deserialized on their own, so a write result can be returned without
            // diagnostics.
            deserailisedData = Serializer<DiagnosticInfoCollection>.Deserialize(serializedDiagnostics);
            if (deserailisedData is DiagnosticInfoCollection)
            {
                diagnosticInfoCollection = deserailisedData as DiagnosticInfoCollection;
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice::Write: Failed to Deserialize the diagnosticInfos",
                    LogType.FileOnly);
            }

            return result;
        }

        public override MessageBoxResult ShowUserDialog(string msgContent, string title, MessageButtons msgBoxBtn, MessageType msgType, MessageDefault defaultBtn, bool localizedString = false)
        {
            // When localizedString is false, msgContent is taken as a resource key and replaced by
            // its localized text. The title is always passed unchanged.
            msgContent = localizedString ? msgContent : _ResourceProvider.GetString(msgContent);
            // Enum values are sent by name, and the DTM answers with the name of the chosen
            // button.
            string result = _DtmBO.ShowUserDialog(msgType.ToString(), title, msgContent, msgBoxBtn.ToString(), defaultBtn.ToString());
            // The reply is parsed by name into MessageBoxResult. Enum.Parse throws if the text
            // matches no member.
            return (MessageBoxResult)System.Enum.Parse(typeof(MessageBoxResult), result);
        }

        protected override void Dispose(bool disposable)
        {
            if (_DtmBO != null)
            {
                //set the change counter data 
                if (_ConfigChangeManager != null)
                {
                    // Saves the current change-counter map into the DTM before the reference is
                    // dropped, so the next online Initialize can load it back.
                    string data = _ConfigChangeManager.GetConfigurationData();
                    _DtmBO.SetDTMData("ChangeCounterMap", data);
                }
                // Clearing the reference makes later forwarding calls log and return early instead
                // of reaching the DTM.
                _DtmBO = null;
            }
            else
            {
                _Log.Error("DTM5700FFUIDevice::Dispose: DtmBO pointer is null, unable to set cache parameter data to stream",
                    LogType.FileOnly);
            }
            // Base disposal runs whether or not a DTM was attached.
            base.Dispose(disposable);
        }
    }
}
