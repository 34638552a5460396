using System;
using System.Collections.Generic;
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DeviceRegister
{
    /// <summary>
    /// DeviceRegistry.xml: the section "deviceSection" lists the DeviceDefinitions.
    /// </summary>
    public class DeviceRegistryConfiguration : Configuration.Configuration
    {
        private const string DEVICE_SECTION = "deviceSection";

        public DeviceRegistryConfiguration(ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
        }

        public List<DeviceDefinition> DeviceDefinitions { get; private set; }

        public override void Initialize()
        {
            Section section = GetSection(DEVICE_SECTION);
            if (section == null)
            {
                _Log.Error(string.Format("DeviceRegistryConfiguration::Initialize: Unable to find the section {0}", DEVICE_SECTION), LogType.FileOnly);
                return;
            }
            DeviceDefinitions = section.Children.OfType<DeviceDefinition>().ToList();
        }

        public DeviceDefinition GetDeviceDefinition(string name)
        {
            return DeviceDefinitions == null ? null : DeviceDefinitions.FirstOrDefault(d => d.Name == name);
        }
    }
}

namespace SOLRELIO.Common
{
    /// <summary>
    /// One device type that the DTM supports: its identity codes, the range of software revisions
    /// it takes.
    /// </summary>
    [Serializable]
    public class DeviceDefinition : ConfigurationElement
    {
        [ConfigXMLField("vendorCode")]
        public string VendorCode { get; set; }

        [ConfigXMLField("deviceTypeCode")]
        public string DeviceTypeCode { get; set; }

        [ConfigXMLField("minVersion")]
        public int MinVersion { get; set; }

        [ConfigXMLField("maxVersion")]
        public int MaxVersion { get; set; }

        /// <summary>The package file of its device configuration.</summary>
        [ConfigXMLField("deviceConfiguration")]
        public string DeviceConfigurationPath { get; set; }

        /// <summary>The class of its user interface device (a ClientDevice).</summary>
        [ConfigXMLField("clientDevice")]
        public string ClientDeviceType { get; set; }

        [ConfigXMLField("uiConfiguration")]
        public string UIConfigurationPath { get; set; }

        /// <summary>The package file of its resource strings.</summary>
        [ConfigXMLField("resources")]
        public string ResourcesPath { get; set; }
    }
}
