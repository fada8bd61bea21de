/*
 * Wraps XmlSerializer to turn an object into an XML string without a declaration, and to read an
 * object back from either a file path or an XML string. Each call builds a new XmlSerializer for
 * T.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace garbeRex.Patient.Sections.Prescriptions.Helpers
{
    public class Serializer
    {
        public static string Serialize<T>(T serializableObject, XmlSerializerNamespaces ns = null,
            bool emitBom = true)
        {
            using var stringWriter = new StringWriter();
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                Encoding =  new UTF8Encoding(emitBom)
            };

            var serializer = new XmlSerializer(typeof(T));
            using (var writer = XmlWriter.Create(stringWriter, settings))
            {
                // With no namespace set given, the serializer adds its default namespace
                // declarations. Passing ns controls which prefixes appear.
                if (ns == null)
                {
                    serializer.Serialize(writer, serializableObject);
                }
                else
                {
                    serializer.Serialize(writer, serializableObject, ns);
                }

                writer.Flush();
            }

            // Read after the using block, so the writer has been flushed and closed and the string
            // is complete.
            return stringWriter.ToString();
        }

        /// <summary>
        /// By default xml is treated as a file path; pass true to parse it as XML text instead.
        /// </summary>
        public static T Deserialize<T>(string xml, bool useXmlStringDirectly = false)
        {
            var deserializer = new XmlSerializer(typeof(T));
            if (useXmlStringDirectly) return DeserializeFromXmlString<T>(deserializer, xml);
            return DeserializeFromPath<T>(deserializer, xml);
        }

        public static T DeserializeFromPath<T>(XmlSerializer serializer, string path)
        {
            using (var reader = new StreamReader(path))
            {
                return (T) serializer.Deserialize(reader);
            }
        }

        public static T DeserializeFromXmlString<T>(XmlSerializer serializer, string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T) serializer.Deserialize(reader);
            }
        }

    }
}
