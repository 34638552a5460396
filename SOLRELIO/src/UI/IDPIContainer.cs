using Jigfdt.Fdt100;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    public interface IDPIContainer
    {
        ITypeLoader TypeLoader { get; }

        IFdtCommunication Communication { get; }

        /// <summary>Hands out this instance wherever a T is asked for, for the container's lifetime.</summary>
        void RegisterInstanceWithLifetimeManager<T>(T instance);

        /// <summary>The instance registered as T, or null.</summary>
        T Resolve<T>() where T : class;
    }
}
