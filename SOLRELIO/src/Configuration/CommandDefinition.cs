using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// A device command of a protocol configuration. Its value names the command class in the
    /// configuration's type section.
    /// </summary>
    [Serializable]
    public class CommandDefinition : ConfigurationElement
    {
        /// <summary>"Read" or "ReadWrite".</summary>
        [ConfigXMLField("access")]
        public string Access { get; set; }
    }
}
