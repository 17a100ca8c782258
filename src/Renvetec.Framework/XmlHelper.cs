/*
 * Converts an object to XML text and back with XmlSerializer. Serialize uses the value's runtime
 * type, so Deserialize<T> needs that same type. A null value gives null, and the text carries the
 * utf-16 declaration of a StringWriter.
 */
using System.IO;
using System.Xml.Serialization;

namespace Renvetec.Framework
{
    public static class XmlHelper
    {
        public static string Serialize(object value)
        {
            if (value == null)
                return null;

            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
