using System;
using System.Linq;
using SOLRELIO.Configuration;

namespace SOLRELIO.Common
{
    /// <summary>
    /// A device variable as the device configuration describes it.
    /// </summary>
    [Serializable]
    public class VariableDefinition : ConfigurationElement
    {
        /// <summary>Name of the Variable class that represents it, e.g. EnumVariable.</summary>
        [ConfigXMLField("type")]
        public string Type { get; set; }

        [ConfigXMLField("dataType")]
        public string DataType { get; set; }

        /// <summary>Name of the enumeration that lists its allowed values.</summary>
        [ConfigXMLField("enum")]
        public string Enum { get; set; }

        /// <summary>Name of the variable that holds its unit.</summary>
        [ConfigXMLField("unit")]
        public string Unit { get; set; }

        /// <summary>Name of the formatter definition that formats its value.</summary>
        [ConfigXMLField("formatter")]
        public string Formatter { get; set; }

        /// <summary>Name of the validator definition that checks the values the user enters.</summary>
        [ConfigXMLField("validator")]
        public string Validator { get; set; }

        [ConfigXMLField("formatString")]
        public string FormatString { get; set; }

        /// <summary>Resource key of its display name.</summary>
        [ConfigXMLField("label")]
        public string Label { get; set; }

        /// <summary>Feature that must be enabled for the variable to be used, empty for always.</summary>
        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        /// <summary>The variable whose value is the number of decimals this one is shown with.</summary>
        [ConfigXMLField("dynamicPrecision")]
        public string DynamicPrecision { get; set; }

        /// <summary>The data item class a widget shows this variable with.</summary>
        [ConfigXMLField("dataItem")]
        public string DataItem { get; set; }

        /// <summary>The simple name of the variable class.</summary>
        public string TypeOf
        {
            get { return string.IsNullOrEmpty(Type) ? null : Type.Split(',')[0].Split('.').Last(); }
        }

        /// <summary>For a unit variable: the variable that holds the text of its special unit.</summary>
        [ConfigXMLField("specialUnit")]
        public string SpecialUnit { get; set; }

        /// <summary>Resource key of the text that tells what the variable is.</summary>
        [ConfigXMLField("description")]
        public string Description { get; set; }

        /// <summary>The variable that holds its lowest value.</summary>
        [ConfigXMLField("lowerLimit")]
        public string LowerLimit { get; set; }

        /// <summary>The variable that holds its highest value.</summary>
        [ConfigXMLField("upperLimit")]
        public string UpperLimit { get; set; }
    }

    [Serializable]
    public class EnumVariableDefinition : VariableDefinition
    {
    }

    /// <summary>
    /// A named list of allowed values; its children are EnumItemDefinitions.
    /// </summary>
    [Serializable]
    public class EnumerationDefinition : ConfigurationElement
    {
        /// <summary>The item whose value is this text, or null.</summary>
        public EnumItemDefinition GetItemMatchingValue(string value)
        {
            return Children.OfType<EnumItemDefinition>().FirstOrDefault(item => item.Value == value);
        }
    }

    /// <summary>
    /// One allowed value: Value is the device code, Text the resource key of its label.
    /// </summary>
    [Serializable]
    public class EnumItemDefinition : ConfigurationElement
    {
        [ConfigXMLField("text")]
        public string Text { get; set; }

        /// <summary>The package image shown while the variable holds this value.</summary>
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        /// <summary>The popup or method widget opened from this value.</summary>
        [ConfigXMLField("navigationWidget")]
        public string NavigationWidget { get; set; }
    }

    /// <summary>A validator as the device configuration names it: the validator class.</summary>
    [Serializable]
    public class ValidatorDefinition : ConfigurationElement
    {
        [ConfigXMLField("type")]
        public string Type { get; set; }
    }

    /// <summary>A validator definition with the lowest and highest value allowed.</summary>
    [Serializable]
    public class RangeValidatorDefinition : ValidatorDefinition
    {
    }
}
