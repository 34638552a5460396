using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jigfdt.Fdt100;
using SOLRELIO.Client;
using SOLRELIO.Common;
using SOLRELIO.Core;
using SOLRELIO.Data;
using SOLRELIO.DeviceRegister;
using SOLRELIO.DTM5700FF;
using SOLRELIO.UI;
using SOLRELIO.Util;
using Xunit;

namespace SOLRELIO.Tests
{
    /// <summary>The DTM's package folder as copied beside the tests, and a logger writing to a temp folder.</summary>
    static class TestPackage
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static ILogger Log = new Logger(Path.Combine(Path.GetTempPath(), "solrelio-tests"), Path.Combine(Folder, "logConfig.xml"), LogType.FileOnly, LogType.EventLogOnly);

        public static IDPIPackage Package = new SOLRELIOPackage(new AssemblyPackageInformation("DTM5700FFPackage", "1.0.0.0", "5670a39c585cdc63", Folder), Log);

        /// <summary>
        /// The user interface device as the control builds it: a container holding the business
        /// object, the class and files the device registry names, initialized online.
        /// </summary>
        public static DTM5700FFUIDevice BuildUIDevice(I5700FFDeviceDtm dtm)
        {
            var container = new SOLRELIOContainer(Log);
            container.RegisterInstanceWithLifetimeManager<IDPIContainer>(container);
            container.RegisterInstanceWithLifetimeManager<I5700FFDeviceDtm>(dtm);
            container.RegisterInstanceWithLifetimeManager<IDPIPackage>(Package);
            DeviceDefinition definition;
            using (var registry = new DeviceRegistry(Package, Log))
            {
                Assert.True(registry.Load());
                definition = registry.GetDeviceDefinitions().First();
            }
            var device = (DTM5700FFUIDevice)Activator.CreateInstance(container.TypeLoader.LoadType(definition.ClientDeviceType), definition, container);
            device.DtmBO = dtm;
            device.OperationMode = OperationMode.Online;
            Assert.True(device.Initialize());
            return device;
        }

        /// <summary>The value the transmitter holds, read through the user interface device with its and the DTM's caches dropped.</summary>
        public static object DeviceValue(DTM5700FFUIDevice device, Device5700FFDTM dtm, string name)
        {
            device.ExpireCache();
            dtm.ExpireCache();
            ReadResponse response = null;
            var items = new ItemCollection();
            items.AddItems(new[] { name });
            device.ReadAsync(new OperationContext(), items, r => response = r).AsyncWaitHandle.WaitOne(5000);
            return response.ResultCollection[name].Value;
        }

        /// <summary>A frame container and no more: it takes no audit trail and hears of no closed application.</summary>
        public class PlainFrame : IFdtContainer
        {
            public bool SaveRequest(string systemTag) { return true; }
        }

        /// <summary>A frame that keeps the audit trail entries the DTM sends it.</summary>
        public class AuditingFrame : PlainFrame, IFdtAuditTrail
        {
            public readonly List<string> Audit = new List<string>();
            public bool StartAuditTrailSequence(string systemTag) { return true; }
            public bool EndAuditTrailSequence(string systemTag) { return true; }
            public bool AuditTrailEvent(string systemTag, string logEntry) { Audit.Add(logEntry); return true; }
        }
    }
}
