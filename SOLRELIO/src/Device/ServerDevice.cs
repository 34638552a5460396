/*
 * Represents the online device for the business object. Reads and writes go to the DataSource
 * under a lock on that object, so only one transaction runs at a time. ReadAsync runs the same
 * locked Read on a task and passes its status and values to the callback. Variable lookups go to
 * the device configuration, feature queries go to a FeatureManager built in the constructor, and
 * Dispose disposes the data source if it is disposable.
 */
using System;
using System.Threading.Tasks;
using SOLRELIO.Delegates;
using SOLRELIO.UI;
using SOLRELIO.Localization;
using SOLRELIO.Util;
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
    public class ServerDevice : IServerDevice, IDeviceBase, IDisposable
    {
        public ServerDevice(DeviceConfiguration configuration, DataSource dataSource, ITypeLoader typeLoader, ILogger logger, IResourceProvider resourceProvider)
        {
            DeviceConfiguration = configuration;
            DataSource = dataSource;
            ResourceProvider = resourceProvider;
            // The manager is given this device along with the same configuration, type loader and
            // logger.
            FeatureManager = new FeatureManager(this, configuration, typeLoader, logger);
        }

        public DeviceConfiguration DeviceConfiguration { get; private set; }
        public DataSource DataSource { get; private set; }
        public FeatureManager FeatureManager { get; private set; }
        public IResourceProvider ResourceProvider { get; private set; }
        /// <summary>
        /// Always Online for this class.
        /// </summary>
        public OperationMode OperationMode { get { return OperationMode.Online; } }
        public DeviceConfiguration FDADeviceConfiguration { get { return DeviceConfiguration; } }

        public VariableDefinition GetVariableDefinition(string name)
        {
            return DeviceConfiguration.GetVariableDefinition(name);
        }

        public EnumerationDefinition GetEnumeration(string name)
        {
            return DeviceConfiguration.GetEnumeration(name);
        }

        /// <summary>Reads on a thread of its own (a reply may wait long) and calls back.</summary>
        public IAsyncResult ReadAsync(OperationContext context, ItemCollection items, DeviceReadCallback callback)
        {
            // The Task is returned as the IAsyncResult, so its wait handle is set when the lambda
            // ends, that is, after the callback has returned. LongRunning asks the scheduler for a
            // dedicated thread rather than a pool thread.
            return Task.Factory.StartNew(() =>
            {
                ItemValueResultCollection values;
                DiagnosticInfoCollection diagnosticInfo;
                // Goes through Read, so this waits on the same lock as any other read or write.
                StatusCode status = Read(context, items, out values, out diagnosticInfo);
                // The callback runs on the task's thread, not the caller's. An exception thrown in
                // it faults the returned task and does not reach the caller of ReadAsync.
                callback(new Client.ReadResponse(status, values));
            }, TaskCreationOptions.LongRunning);
        }

        public bool IsFeatureEnabled(string name)
        {
            return FeatureManager.IsFeatureEnabled(name);
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            // One transaction at a time, as on the fieldbus: the commands keep what they read.
            lock (DataSource)
            {
                return DataSource.Read(context, itemsToRead, out values, out diagnosticInfo);
            }
        }

        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            // Writes take the same lock as reads, so a write never interleaves with a read on the
            // data source.
            lock (DataSource)
            {
                return DataSource.Write(context, itemsToWrite, out results, out diagnosticInfo);
            }
        }

        public bool IsFeatureSetMatch(string includeIf)
        {
            return FeatureManager.IsFeatureSetMatch(includeIf);
        }

        public void Dispose()
        {
            // Only the data source is disposed; the configuration and the FeatureManager are left
            // as they are.
            IDisposable disposable = DataSource as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
