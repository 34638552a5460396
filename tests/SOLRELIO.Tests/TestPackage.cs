using System;
using System.IO;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Tests
{
    /// <summary>The DTM's package folder as copied beside the tests, and a logger writing to a temp folder.</summary>
    static class TestPackage
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static ILogger Log = new Logger(Path.Combine(Path.GetTempPath(), "solrelio-tests"), Path.Combine(Folder, "logConfig.xml"), LogType.FileOnly, LogType.EventLogOnly);

        public static IDPIPackage Package = new SOLRELIOPackage(new AssemblyPackageInformation("DTM5700FFPackage", "1.0.0.0", "5670a39c585cdc63", Folder), Log);
    }
}
