using System.Collections.Generic;
using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.Localization
{
    /// <summary>The user interface's language changed to this culture.</summary>
    public delegate void LanguageChangedDelegate(string culture);

    public interface IResourceProvider
    {
        string GetString(string key);

        /// <summary>Raised when the language of the strings changes.</summary>
        event LanguageChangedDelegate LanguageChanged;
    }

    /// <summary>
    /// The package's resource strings: an XML file of &lt;string name="key"&gt;text&lt;/string&gt;
    /// entries. A key it does not hold reads as itself.
    /// </summary>
    public class ResourceProvider : IResourceProvider
    {
        private readonly Dictionary<string, string> _Strings = new Dictionary<string, string>();

        public ResourceProvider(IDPIPackage package, string fileName, ILogger logger)
        {
            if (package == null || string.IsNullOrEmpty(fileName))
            {
                return;
            }
            using (var stream = package.GetFileStream(fileName))
            {
                if (stream == null)
                {
                    logger.Error("ResourceProvider: no resource file " + fileName, LogType.FileOnly);
                    return;
                }
                foreach (XElement element in XDocument.Load(stream).Root.Elements("string"))
                {
                    _Strings[(string)element.Attribute("name")] = element.Value;
                }
            }
        }

        /// <summary>The package holds one language, so this is never raised.</summary>
        public event LanguageChangedDelegate LanguageChanged { add { } remove { } }

        public string GetString(string key)
        {
            string text;
            return key != null && _Strings.TryGetValue(key, out text) ? text : key;
        }
    }
}
