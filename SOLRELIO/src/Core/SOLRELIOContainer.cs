/*
 * Keeps one instance per registered type and hands it back on Resolve, next to the type loader and
 * the frame's communication channel. Registering a type again replaces its earlier instance.
 */
using System;
using System.Collections.Generic;
using Jigfdt.Fdt100;
using SOLRELIO.UI;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    public class SOLRELIOContainer : IDPIContainer, IDisposable
    {
        private readonly Dictionary<Type, object> _Instances = new Dictionary<Type, object>();

        public SOLRELIOContainer(ITypeLoader typeLoader)
        {
            TypeLoader = typeLoader;
        }

        /// <summary>A container whose types are looked up among the loaded assemblies.</summary>
        public SOLRELIOContainer(ILogger logger)
            : this(new TypeLoader(null, logger))
        {
            // The logger becomes resolvable as ILogger; the constructor taking only a type loader
            // registers nothing.
            RegisterInstanceWithLifetimeManager<ILogger>(logger);
        }

        public ITypeLoader TypeLoader { get; private set; }

        public IFdtCommunication Communication { get; set; }

        public void RegisterInstanceWithLifetimeManager<T>(T instance)
        {
            _Instances[typeof(T)] = instance;
        }

        public T Resolve<T>() where T : class
        {
            object instance;
            // An unregistered type gives null rather than an exception; the cast holds because
            // instances are keyed by the type they were registered as.
            return _Instances.TryGetValue(typeof(T), out instance) ? (T)instance : null;
        }

        public void Dispose()
        {
            _Instances.Clear();
        }
    }
}
