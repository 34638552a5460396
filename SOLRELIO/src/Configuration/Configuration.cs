using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Configuration
{
    /// <summary>
    /// Loads a configuration XML file of the package. Each child of the root is a section; each
    /// XML element becomes an instance of the configuration element class named by its tag (a
    /// ConfigurationElement subclass of a loaded assembly), or a plain ConfigurationElement when
    /// no such class exists.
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
                Type type = GetElementType(childXml.Name.LocalName);
                ConfigurationElement child = type == null ? new ConfigurationElement() : (ConfigurationElement)Activator.CreateInstance(type);
                child.Load(childXml);
                LoadChildren(child, childXml);
                parent.Children.Add(child);
            }
        }

        /// <summary>
        /// The configuration element class of this simple name in the loaded assemblies, or null.
        /// Only ConfigurationElement classes count, so a tag never picks up another type of the
        /// same name.
        /// </summary>
        private static Type GetElementType(string tag)
        {
            lock (TypeScanLock)
            {
                Type type;
                if (_ElementTypes.TryGetValue(tag, out type))
                {
                    return type;
                }
                // Only this assembly and those built on it can hold configuration elements; scanning
                // others (the framework's own) can abort Mono.
                Assembly own = typeof(ConfigurationElement).Assembly;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && _ScannedAssemblies.Add(a)
                    && (a == own || a.GetReferencedAssemblies().Any(n => n.Name == own.GetName().Name))).ToList())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (Type candidate in types.Where(t => IsElementType(t) && !_ElementTypes.ContainsKey(t.Name)))
                    {
                        _ElementTypes[candidate.Name] = candidate;
                    }
                }
                _ElementTypes.TryGetValue(tag, out type);
                return type;
            }
        }

        /// <summary>A configuration element class; false for a type whose base classes do not load here (WPF under Mono).</summary>
        private static bool IsElementType(Type type)
        {
            try
            {
                return typeof(ConfigurationElement).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// Held while the project's assemblies' types are scanned (here and by the type loader):
        /// Mono can abort when two threads load the types of one assembly at once.
        /// </summary>
        internal static readonly object TypeScanLock = new object();

        private static readonly Dictionary<string, Type> _ElementTypes = new Dictionary<string, Type>();
        private static readonly HashSet<Assembly> _ScannedAssemblies = new HashSet<Assembly>();

        public void Dispose()
        {
            _Sections.Clear();
        }
    }
}
