/*
 * Wraps a DeviceRegistryConfiguration, built over the package through a TypeLoader, and exposes
 * the device definitions it reads from "DeviceRegistry.xml". Load must run before the getters give
 * useful results: it loads the XML and calls Initialize only if that succeeds. Failures are logged
 * rather than thrown. Load reports them as false, and the getters return null. After Dispose the
 * configuration is gone, so every later call takes those logged-failure paths.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Windows;
using SOLRELIO.Core;
using SOLRELIO.Util;
using SOLRELIO.Common;

namespace SOLRELIO.DeviceRegister
{
    public class DeviceRegistry : IDisposable
    {
        #region Contructors/Destructor
        /// <summary>
        /// The logger is stored first because both the TypeLoader and the configuration are handed
        /// it.
        /// </summary>
        public DeviceRegistry(IDPIPackage package, ILogger logger)
        {
            _Log = logger;

            ITypeLoader typeLoader = new TypeLoader(package, _Log);
            _Configuration = new DeviceRegistryConfiguration(typeLoader, _Log);
        }
        #endregion

        #region Methods
        public bool Load()
        {
            bool result = false;
            // The constructor always assigns the configuration, so this branch is reached after
            // Dispose has cleared it.
            if (_Configuration == null)
            {
                _Log.Error("DeviceRegistry :: Load : _Configuration is null", LogType.Application);
                return result;
            }

            string registryPath = "DeviceRegistry.xml";
            result = _Configuration.Load(registryPath);
            // A failed load skips Initialize, leaving the configuration uninitialized, and the
            // caller gets false.
            if (result == true)
            {
                _Configuration.Initialize();
            }
            else
            {
                _Log.Error(string.Format("DeviceRegistry::Load: Failed to Load the {0}", registryPath), LogType.Application);
            }
            return result;
        }

        public List<DeviceDefinition> GetDeviceDefinitions()
        {
            List<DeviceDefinition> deviceDefinitions = null;
            if (_Configuration != null && _Configuration.DeviceDefinitions != null)
            {
                deviceDefinitions = _Configuration.DeviceDefinitions;
            }
            else
            {
                _Log.Error("DeviceRegistry :: GetDeviceDefinitions : Failed to get DeviceDefinitions, _Configuration or _Configuration.DeviceDefinitionList pointers is NULL", LogType.Application);
            }
            return deviceDefinitions;
        }

        public DeviceDefinition GetDeviceDefinition(string name)
        {
            DeviceDefinition deviceDefinition = null;
            if (_Configuration != null)
            {
                deviceDefinition = _Configuration.GetDeviceDefinition(name);
            }
            else
            {
                _Log.Error("DeviceRegistry :: GetDeviceDefinitions : Failed to get DeviceDefinition, _Configuration pointer is NULL", LogType.Application);
            }
            return deviceDefinition;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases the configuration. Nulling the field turns repeated
        /// Dispose calls into no-ops.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && (_Configuration != null))
            {
                _Configuration.Dispose();
                _Configuration = null;
            }
        }
        #endregion

        #region Data
        private DeviceRegistryConfiguration _Configuration = default(DeviceRegistryConfiguration);
        protected ILogger _Log = null;
        #endregion

    }
}
