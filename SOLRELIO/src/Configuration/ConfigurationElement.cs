using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace SOLRELIO.Configuration
{
    public interface IConfigurationElement
    {
        string Name { get; }
        string Value { get; }
        List<IConfigurationElement> Children { get; }
        IConfigurationElement GetElement(string name);
    }

    /// <summary>
    /// One element of a configuration file. Its "name" and "value" attributes, and every attribute
    /// that a [ConfigXMLField] property names, are read from the XML; child elements become
    /// Children, looked up by name.
    /// </summary>
    [Serializable]
    public class ConfigurationElement : IConfigurationElement
    {
        private readonly List<IConfigurationElement> _Children = new List<IConfigurationElement>();

        [ConfigXMLField("name")]
        public string Name { get; set; }

        [ConfigXMLField("value")]
        public string Value { get; set; }

        public List<IConfigurationElement> Children { get { return _Children; } }

        /// <summary>The element's attributes as written in the file.</summary>
        public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public IConfigurationElement GetElement(string name)
        {
            return _Children.FirstOrDefault(c => c.Name == name);
        }

        public List<IConfigurationElement> GetChildren()
        {
            return _Children;
        }

        /// <summary>
        /// Sets the mapped properties from the element's attributes. An element with no name
        /// attribute is named after its tag.
        /// </summary>
        public virtual void Load(XElement xml)
        {
            foreach (XAttribute attribute in xml.Attributes())
            {
                Attributes[attribute.Name.LocalName] = attribute.Value;
            }
            Name = xml.Name.LocalName;
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                ConfigXMLFieldAttribute field = property.GetCustomAttributes(typeof(ConfigXMLFieldAttribute), true).FirstOrDefault() as ConfigXMLFieldAttribute;
                string text;
                if (field == null || !property.CanWrite || !Attributes.TryGetValue(field.Name, out text))
                {
                    continue;
                }
                property.SetValue(this, Convert(text, property.PropertyType), null);
            }
        }

        private static object Convert(string text, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A top-level part of a configuration file, holding its elements.
    /// </summary>
    [Serializable]
    public class Section : ConfigurationElement
    {
    }
}
