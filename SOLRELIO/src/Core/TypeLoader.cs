/*
 * Finds a Type by name, first with Type.GetType and then by scanning this assembly and those that
 * reference it. Every answer is cached, a miss included. All of this runs under
 * Configuration.TypeScanLock, so scans and cache updates from several threads do not interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    public class TypeLoader : ITypeLoader
    {
        private readonly ILogger _Log;
        private readonly Dictionary<string, Type> _Cache = new Dictionary<string, Type>();

        public TypeLoader(IDPIPackage package, ILogger logger)
        {
            Package = package;
            _Log = logger;
        }

        public IDPIPackage Package { get; private set; }

        public Type LoadType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            lock (Configuration.Configuration.TypeScanLock)
            {
                Type type;
                // A cached null is returned at once, so a missing type is searched for only once
                // per loader.
                if (_Cache.TryGetValue(typeName, out type))
                {
                    return type;
                }
                // Without an assembly-qualified name, this finds only types in the calling
                // assembly or mscorlib, hence the scan below.
                type = Type.GetType(typeName, false);
                if (type == null)
                {
                    // The project's types lie in this assembly and those built on it; scanning the
                    // framework's own assemblies is slow and can abort Mono.
                    Assembly own = typeof(TypeLoader).Assembly;
                    IEnumerable<Type> types = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => !a.IsDynamic && (a == own || a.GetReferencedAssemblies().Any(n => n.Name == own.GetName().Name)))
                        .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } });
                    // A full-name match wins over a short-name one; given A.Foo and B.Foo, "Foo"
                    // takes the first in assembly order. The scan reruns for the second search.
                    type = types.FirstOrDefault(t => t.FullName == typeName) ?? types.FirstOrDefault(t => t.Name == typeName);
                }
                if (type == null)
                {
                    _Log.Debug(string.Format("TypeLoader::LoadType: Unable to find the type {0}", typeName), LogType.FileOnly);
                }
                _Cache[typeName] = type;
                return type;
            }
        }
    }
}
