using System;
using System.ComponentModel;
using System.Reflection;

namespace SOLRELIO.Util
{
    public static class EnumUtility
    {
        /// <summary>The [Description] of an enum member, or its name when it has none.</summary>
        public static string GetEnumDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field == null ? null : Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
