using System;
using SOLRELIO.Common;
using SOLRELIO.Data;
using SOLRELIO.Feature;
using SOLRELIO.Network;

namespace SOLRELIO.Device
{
    /// <summary>
    /// The connected device as the business object sees it.
    /// </summary>
    public interface IServerDevice
    {
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);
        StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo);
    }

    /// <summary>
    /// The online device: its data source, device configuration and features.
    /// </summary>
    public class ServerDevice : IServerDevice, IDisposable
    {
        public ServerDevice(DeviceConfiguration configuration, DataSource dataSource, FeatureManager featureManager)
        {
            DeviceConfiguration = configuration;
            DataSource = dataSource;
            FeatureManager = featureManager;
        }

        public DeviceConfiguration DeviceConfiguration { get; private set; }
        public DataSource DataSource { get; private set; }
        public FeatureManager FeatureManager { get; private set; }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            return DataSource.Read(context, itemsToRead, out values, out diagnosticInfo);
        }

        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            return DataSource.Write(context, itemsToWrite, out results, out diagnosticInfo);
        }

        public bool IsFeatureSetMatch(string includeIf)
        {
            return FeatureManager.IsFeatureSetMatch(includeIf);
        }

        public void Dispose()
        {
            IDisposable disposable = DataSource as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
