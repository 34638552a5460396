using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using SOLRELIO.Core;
using SOLRELIO.Util;

namespace SOLRELIO.UI
{
    /// <summary>The buttons a user dialog offers.</summary>
    public enum MessageButtons
    {
        OK
    }

    public enum MessageType
    {
        Information
    }

    /// <summary>The button a dialog answers with when the user just confirms it.</summary>
    public enum MessageDefault
    {
        Button1,
        Button2,
        Button3,
        Button4
    }

    /// <summary>The button the user chose, by its place in the dialog.</summary>
    public enum MessageBoxResult
    {
        Button1,
        Button2,
        Button3,
        Button4
    }

    /// <summary>The frame's user levels, numbered as the frame numbers them.</summary>
    public enum UserLevel
    {
        OBSERVER
    }

    public delegate void ResultCallback(bool result);

    public interface IResourceProvider
    {
        string GetString(string key);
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

        public string GetString(string key)
        {
            string text;
            return key != null && _Strings.TryGetValue(key, out text) ? text : key;
        }
    }

    public static class SOLRELIOUtility
    {
        /// <summary>The value as a float in the format string, or empty when it is not a number.</summary>
        public static string FormatFloat(object value, string formatString, ILogger logger)
        {
            double number;
            if (value == null || !double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                logger.Error(string.Format("SOLRELIOUtility::FormatFloat: {0} is not a number", value), LogType.FileOnly);
                return string.Empty;
            }
            return ((float)number).ToString(formatString, CultureInfo.CurrentCulture);
        }
    }
}
