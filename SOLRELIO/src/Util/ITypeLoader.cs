using System;
using SOLRELIO.Core;

namespace SOLRELIO.Util
{
    public interface ITypeLoader
    {
        IDPIPackage Package { get; }

        /// <summary>
        /// Finds a type by its assembly-qualified name, its full name, or its simple name in the
        /// loaded assemblies. Returns null when none fits.
        /// </summary>
        Type LoadType(string typeName);
    }
}
