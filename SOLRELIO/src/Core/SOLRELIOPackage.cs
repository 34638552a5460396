/*
 * Resolves package file names against the folder in the package information and opens them for
 * reading. A missing file is logged and gives null rather than an exception.
 */
using System;
using System.IO;
using SOLRELIO.Util;

namespace SOLRELIO.Core
{
    /// <summary>
    /// A package whose files lie in the folder named by its AssemblyPackageInformation.
    /// </summary>
    public class SOLRELIOPackage : IDPIPackage
    {
        private readonly ILogger _Log;

        public SOLRELIOPackage(AssemblyPackageInformation information, ILogger logger)
        {
            Information = information;
            _Log = logger;
        }

        public AssemblyPackageInformation Information { get; private set; }

        public string GetFilePath(string fileName)
        {
            // Backslashes become the platform's separator, so images\logo.png on Linux becomes
            // images/logo.png; a null folder path leaves the name relative to the working
            // directory.
            return Path.Combine(Information.Path ?? string.Empty, fileName.Replace('\\', Path.DirectorySeparatorChar));
        }

        public Stream GetFileStream(string fileName)
        {
            string path = GetFilePath(fileName);
            if (!File.Exists(path))
            {
                _Log.Error(string.Format("SOLRELIOPackage::GetFileStream: {0} is not in the package", path), LogType.FileOnly);
                return null;
            }
            return File.OpenRead(path);
        }
    }
}
