/*
 * Provides typed lookups over named sections of the package's configuration. Each named getter
 * goes through Find, which takes the first child of the requested type with a matching Name and
 * logs an error when there is none. GetUnitText and GetEnumLabel chain these lookups from variable
 * to enumeration item and return null at the first missing link.
 */
using System.Linq;
using SOLRELIO.Common;
using SOLRELIO.Configuration;
using SOLRELIO.Formatters;
using SOLRELIO.Network;
using SOLRELIO.Util;

namespace SOLRELIO.Device
{
    /// <summary>
    /// The device configuration of the package: its variables (variableSection), enumerations
    /// (enumSection) and data source (dataSourceSection).
    /// </summary>
    public class DeviceConfiguration : Configuration.Configuration
    {
        public DeviceConfiguration(ITypeLoader typeLoader, ILogger logger)
            : base(typeLoader, logger)
        {
        }

        public VariableDefinition GetVariableDefinition(string name)
        {
            return Find<VariableDefinition>("variableSection", name);
        }

        public DataSourceDefinition GetDataSourceDefinition()
        {
            Section section = GetSection("dataSourceSection");
            // Takes the first DataSourceDefinition in the section without matching a name; unlike
            // Find, a missing section or definition gives null without logging.
            return section == null ? null : section.Children.OfType<DataSourceDefinition>().FirstOrDefault();
        }

        public FormatterDefinition GetFormatterDefinition(string name)
        {
            return Find<FormatterDefinition>("formatterSection", name);
        }

        public ValidatorDefinition GetValidatorDefinition(string name)
        {
            return Find<ValidatorDefinition>("validatorSection", name);
        }

        public EnumerationDefinition GetEnumeration(string name)
        {
            return Find<EnumerationDefinition>("enumSection", name);
        }

        /// <summary>
        /// The text key of a unit code of this variable: the item of that value in the enumeration
        /// of its unit variable, or null.
        /// </summary>
        public string GetUnitText(string variableName, int unitCode)
        {
            VariableDefinition variable = GetVariableDefinition(variableName);
            // Example: variable "PV" whose Unit is "PV_Unit", whose Enum is "Units"; for unitCode
            // 32 the item matching "32" in "Units" supplies the text.
            VariableDefinition unit = variable == null || string.IsNullOrEmpty(variable.Unit) ? null : GetVariableDefinition(variable.Unit);
            EnumerationDefinition enumeration = unit == null || string.IsNullOrEmpty(unit.Enum) ? null : GetEnumeration(unit.Enum);
            // The unit code is matched as its decimal text, so the enumeration's values must be
            // written the same way.
            EnumItemDefinition item = enumeration == null ? null : enumeration.GetItemMatchingValue(unitCode.ToString());
            return item == null ? null : item.Text;
        }

        /// <summary>The text key of this value of an enumerated variable, or null.</summary>
        public string GetEnumLabel(string variableName, string value)
        {
            VariableDefinition variable = GetVariableDefinition(variableName);
            EnumerationDefinition enumeration = variable == null || string.IsNullOrEmpty(variable.Enum) ? null : GetEnumeration(variable.Enum);
            EnumItemDefinition item = enumeration == null ? null : enumeration.GetItemMatchingValue(value);
            return item == null ? null : item.Text;
        }

        protected T Find<T>(string sectionName, string name) where T : class, IConfigurationElement
        {
            Section section = GetSection(sectionName);
            // A missing section also gives null; with duplicate names, the first child in the
            // section wins.
            T element = section == null ? null : section.Children.OfType<T>().FirstOrDefault(e => e.Name == name);
            if (element == null)
            {
                // The error is logged for a missing section as well, so the null checks in
                // GetUnitText and GetEnumLabel each still leave a log entry.
                _Log.Error(string.Format("DeviceConfiguration::Find: {0} is not in the section {1}", name, sectionName), LogType.FileOnly);
            }
            return element;
        }
    }
}
