using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Loads a configuration XML file of the package. Each child of the root is a section; each
    /// XML element becomes an instance of the configuration element class named by its tag (a
    /// ConfigurationElement subclass, found through the type loader), or a plain
    /// ConfigurationElement when no such class exists.
    /// </summary>
    public class Configuration : IDisposable
    {
        protected ILogger _Log;
        protected ITypeLoader _TypeLoader;
        private readonly Dictionary<string, Section> _Sections = new Dictionary<string, Section>();

        public Configuration(ITypeLoader typeLoader, ILogger logger)
        {
            _TypeLoader = typeLoader;
            _Log = logger;
        }

        public ITypeLoader TypeLoader { get { return _TypeLoader; } }

        /// <summary>
        /// Reads the file, given by its path relative to the package folder or as a full path.
        /// Returns false, after logging why, when it is missing or malformed.
        /// </summary>
        public virtual bool Load(string path)
        {
            string fullPath = Path.IsPathRooted(path) || _TypeLoader.Package == null ? path : _TypeLoader.Package.GetFilePath(path);
            try
            {
                XElement root = XDocument.Load(fullPath).Root;
                foreach (XElement sectionXml in root.Elements())
                {
                    Section section = new Section();
                    section.Load(sectionXml);
                    LoadChildren(section, sectionXml);
                    _Sections[section.Name] = section;
                }
                return true;
            }
            catch (Exception ex)
            {
                _Log.Exception(string.Format("Configuration::Load: Failed to load {0}", fullPath), ex, LogType.FileOnly);
                return false;
            }
        }

        public virtual void Initialize()
        {
        }

        public Section GetSection(string name)
        {
            Section section;
            _Sections.TryGetValue(name, out section);
            return section;
        }

        public IConfigurationElement GetElement(string name)
        {
            return GetSection(name);
        }

        private void LoadChildren(ConfigurationElement parent, XElement parentXml)
        {
            foreach (XElement childXml in parentXml.Elements())
            {
                Type type = _TypeLoader.LoadType(childXml.Name.LocalName);
                ConfigurationElement child = type != null && typeof(ConfigurationElement).IsAssignableFrom(type) && !type.IsAbstract
                    ? (ConfigurationElement)Activator.CreateInstance(type)
                    : new ConfigurationElement();
                child.Load(childXml);
                LoadChildren(child, childXml);
                parent.Children.Add(child);
            }
        }

        public void Dispose()
        {
            _Sections.Clear();
        }
    }
}
