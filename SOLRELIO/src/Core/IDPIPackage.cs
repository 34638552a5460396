using System.IO;

namespace SOLRELIO.Core
{
    /// <summary>
    /// The data files of a DTM package: configurations, resource strings and images.
    /// </summary>
    public interface IDPIPackage
    {
        AssemblyPackageInformation Information { get; }

        /// <summary>Full path of a package file given by its name relative to the package folder.</summary>
        string GetFilePath(string fileName);

        /// <summary>Opens a package file for reading, or returns null when it is missing.</summary>
        Stream GetFileStream(string fileName);
    }
}
