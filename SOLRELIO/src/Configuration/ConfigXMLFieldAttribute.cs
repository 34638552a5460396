using System;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Maps an XML attribute of a configuration element onto the property it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ConfigXMLFieldAttribute : Attribute
    {
        public ConfigXMLFieldAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
