using System;

namespace SOLRELIO.Configuration
{
    /// <summary>Maps its name to a class, given by its type attribute.</summary>
    [Serializable]
    public class TypeDefinition : ConfigurationElement
    {
        [ConfigXMLField("type")]
        public string Type { get; set; }
    }
}
