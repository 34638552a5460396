using System;
using System.IO;
using System.Xml.Serialization;

namespace SOLRELIO.Util
{
    /// <summary>
    /// XML text of an object, as the DTM's COM interface passes it between the user interface and
    /// the business object.
    /// </summary>
    public static class Serializer<T>
    {
        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(T));

        /// <summary>The XML text, or null when the object is null or cannot be written.</summary>
        public static string Serialize(T value)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                // One at a time: Mono's serializer is not safe for concurrent use of one instance.
                lock (_Serializer)
                using (StringWriter writer = new StringWriter())
                {
                    _Serializer.Serialize(writer, value);
                    return writer.ToString();
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>The object, or null when the text is empty or not a T.</summary>
        public static object Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                lock (_Serializer)
                using (StringReader reader = new StringReader(text))
                {
                    return _Serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
