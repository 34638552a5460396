namespace SOLRELIO.Core
{
    /// <summary>
    /// Identity of a DTM package and the folder its data files are read from.
    /// </summary>
    public class AssemblyPackageInformation
    {
        public AssemblyPackageInformation(string name, string version, string publicKeyToken, string path)
        {
            Name = name;
            Version = version;
            PublicKeyToken = publicKeyToken;
            Path = path;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
        public string PublicKeyToken { get; private set; }
        public string Path { get; private set; }
    }
}
