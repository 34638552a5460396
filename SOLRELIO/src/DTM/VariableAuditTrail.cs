using System.IO;
using System.Xml.Linq;
using System.Xml.Schema;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.DTM.Parsers
{
    /// <summary>A variable whose value the user changed: its name and its old and new values.</summary>
    public class VariableAuditTrailData
    {
        public VariableAuditTrailData(string variableName, object oldValue, object newValue)
        {
            VariableName = variableName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string VariableName { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    /// <summary>
    /// Builds the audit trail entry the frame is sent for changed variables: a template from the
    /// package whose VariableEvents element gets one VariableEvent per change.
    /// </summary>
    public class VariableAuditTrail
    {
        private readonly string _SchemaPath;
        private readonly IDPIPackage _Package;
        private readonly ILogger _Log;
        private XDocument _Document;

        public VariableAuditTrail(string schemaPath, IDPIPackage package, ILogger logger)
        {
            _SchemaPath = schemaPath;
            _Package = package;
            _Log = logger;
        }

        /// <summary>Loads the template; a name without extension is the package's .xml file.</summary>
        public bool LoadFromFile(string fileName)
        {
            using (Stream stream = _Package.GetFileStream(Path.HasExtension(fileName) ? fileName : fileName + ".xml"))
            {
                if (stream == null)
                {
                    return false;
                }
                _Document = XDocument.Load(stream);
            }
            return _Document.Root.Element("VariableEvents") != null;
        }

        public void AddVariableEvent(string name, string oldValue, string newValue)
        {
            _Document.Root.Element("VariableEvents").Add(new XElement("VariableEvent",
                new XAttribute("name", name), new XAttribute("oldValue", oldValue), new XAttribute("newValue", newValue)));
        }

        /// <summary>The entry's text, checked against the schema when one is given.</summary>
        public string Build()
        {
            if (!string.IsNullOrEmpty(_SchemaPath))
            {
                var schemas = new XmlSchemaSet();
                schemas.Add(null, _SchemaPath);
                _Document.Validate(schemas, (sender, args) => _Log.Error("VariableAuditTrail::Build: " + args.Message, LogType.FileOnly));
            }
            return _Document.ToString(SaveOptions.DisableFormatting);
        }
    }
}
