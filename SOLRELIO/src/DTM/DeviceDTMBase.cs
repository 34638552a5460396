using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jigfdt.Fdt100;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.Device;
using SOLRELIO.DeviceRegister;
using SOLRELIO.Feature;
using SOLRELIO.Network;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.DTM
{
    /// <summary>
    /// The device work of a DTM business object: the device definition from the package's device
    /// registry, the online device built from its device configuration, connection and
    /// validation, reads and writes, the registered user interface controls, and the download.
    /// </summary>
    public abstract class DeviceDTMBase : System.IDisposable
    {
        protected ILogger _Log;
        protected IDPIPackage _Package;
        protected string _DtmDevTypeID;
        protected string _ActiveXProgID;
        protected string _SystemTag;
        protected GenericDeviceDTM2 _Owner;
        protected SOLRELIOContainer _Container;

        protected DeviceDTMBase(ILogger logger, IDPIPackage package, string dtmDevTypeID, string activeXProgID)
        {
            _Log = logger;
            _Package = package;
            _DtmDevTypeID = dtmDevTypeID;
            _ActiveXProgID = activeXProgID;
            ActiveXControlMap = new Dictionary<string, IDeviceDTMActiveXControl>();
            ConnectionStatus = CommunicationStatus.Offline;
        }

        /// <summary>Decides whether the connected device is one this DTM supports.</summary>
        public event DeviceValidateDelegate DeviceValidate;

        public int ConnectionTimeOut { get; set; }
        public int DisConnectionTimeOut { get; set; }
        public ServerDevice OnlineDevice { get; private set; }
        public DeviceDefinition DeviceDefinition { get; private set; }
        public Dictionary<string, IDeviceDTMActiveXControl> ActiveXControlMap { get; private set; }
        public CommunicationStatus ConnectionStatus { get; private set; }
        public bool IsPrepareToReleaseCalled { get; set; }

        /// <summary>
        /// Loads the device definition and builds the online device. False, after logging why,
        /// when a package file is missing.
        /// </summary>
        public virtual bool Initialize(GenericDeviceDTM2 owner)
        {
            _Owner = owner;
            _SystemTag = owner.SystemTag;
            using (DeviceRegistry registry = new DeviceRegistry(_Package, _Log))
            {
                List<DeviceDefinition> definitions = registry.Load() ? registry.GetDeviceDefinitions() : null;
                DeviceDefinition = definitions == null ? null : definitions.FirstOrDefault();
            }
            if (DeviceDefinition == null)
            {
                _Log.Error("DeviceDTMBase::Initialize: No device definition in the device registry", LogType.FileOnly);
                return false;
            }
            ITypeLoader typeLoader = new TypeLoader(_Package, _Log);
            DeviceConfiguration configuration = new DeviceConfiguration(typeLoader, _Log);
            if (!configuration.Load(DeviceDefinition.DeviceConfigurationPath))
            {
                return false;
            }
            configuration.Initialize();
            _Container = new SOLRELIOContainer(typeLoader);
            DataSource dataSource = CreateDataSource(_Container);
            dataSource.Initialize(configuration.GetDataSourceDefinition());
            OnlineDevice = new ServerDevice(configuration, dataSource, typeLoader, _Log, new Localization.ResourceProvider(_Package, DeviceDefinition.ResourcesPath, _Log));
            return true;
        }

        /// <summary>The data source that speaks the device's protocol.</summary>
        protected abstract DataSource CreateDataSource(IDPIContainer container);

        /// <summary>
        /// Goes online over the frame's communication channel and validates the device; a device
        /// that is not valid leaves the DTM offline.
        /// </summary>
        public bool Connect()
        {
            if (OnlineDevice == null || _Container.Communication == null)
            {
                _Log.Error("DeviceDTMBase::Connect: No communication channel from the frame", LogType.FileOnly);
                return false;
            }
            ConnectionStatus = CommunicationStatus.Online;
            DeviceValidateDelegate validate = DeviceValidate;
            DeviceValidationResult result = validate == null ? null : validate();
            if (result == null || result.Validity != DeviceValidity.Valid)
            {
                ConnectionStatus = CommunicationStatus.Offline;
                return false;
            }
            return true;
        }

        public void Disconnect()
        {
            ConnectionStatus = CommunicationStatus.Offline;
        }

        /// <summary>The communication channel the frame hands the DTM.</summary>
        public void SetCommunication(IFdtCommunication communication)
        {
            _Container.Communication = communication;
        }

        /// <summary>Reads through the online device on a worker thread and calls back.</summary>
        public System.IAsyncResult ReadAsync(OperationContext context, ItemCollection items, Delegates.DeviceReadCallback callback)
        {
            return OnlineDevice.ReadAsync(context, items, callback);
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ref ItemValueResultCollection values, ref DiagnosticInfoCollection diagnosticInfo)
        {
            return OnlineDevice.Read(context, itemsToRead, out values, out diagnosticInfo);
        }

        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ref ItemResultCollection results, ref DiagnosticInfoCollection diagnosticInfo)
        {
            return OnlineDevice.Write(context, itemsToWrite, out results, out diagnosticInfo);
        }

        /// <summary>Drops the named cached values, or all of them for null.</summary>
        public bool ExpireCache(List<string> names)
        {
            return OnlineDevice != null && OnlineDevice.DataSource.ExpireCache(names);
        }

        public VariableDefinition GetVariableDefinition(string name)
        {
            return OnlineDevice.DeviceConfiguration.GetVariableDefinition(name);
        }

        /// <summary>Writes the data set to the device on the calling thread.</summary>
        public bool Download(string invokeId)
        {
            if (ConnectionStatus != CommunicationStatus.Online)
            {
                ReportErrorToFrame("The device is not connected.");
                return false;
            }
            StartDownload(invokeId, CancellationToken.None);
            return true;
        }

        protected abstract void StartDownload(string invokeId, CancellationToken cancelToken);

        /// <summary>The frame's events, when its container takes them.</summary>
        private IDtmEvents FrameEvents
        {
            get { return _Owner.GetFrameContainer() as IDtmEvents; }
        }

        public void ReportErrorToFrame(string message)
        {
            if (FrameEvents != null)
            {
                FrameEvents.OnErrorMessage(_SystemTag, message);
            }
        }

        public void OnDownloadFinished(string invokeId, bool success)
        {
            if (FrameEvents != null)
            {
                FrameEvents.OnDownloadFinished(invokeId, success);
            }
        }

        public void OnUploadFinished(string invokeId, bool success)
        {
            if (FrameEvents != null)
            {
                FrameEvents.OnUploadFinished(invokeId, success);
            }
        }

        public void Dispose()
        {
            if (OnlineDevice != null)
            {
                OnlineDevice.Dispose();
                OnlineDevice = null;
            }
        }
    }
}
