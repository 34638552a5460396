using System;
using SOLRELIO.Configuration;

namespace SOLRELIO.Network
{
    /// <summary>A data source of the device and the protocol configuration file it serves.</summary>
    [Serializable]
    public class DataSourceDefinition : ConfigurationElement
    {
        /// <summary>The protocol configuration, relative to the package folder.</summary>
        [ConfigXMLField("configurationPath")]
        public string ConfigurationPath { get; set; }
    }
}
