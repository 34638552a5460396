using System;

namespace SOLRELIO.Configuration
{
    /// <summary>Names a device item in a configuration.</summary>
    [Serializable]
    public class ItemDefinition : ConfigurationElement
    {
    }
}
