/*
 * Converts objects to and from XML with XmlSerializer, as strings or files. The overloads that
 * take XmlSettings write through an XmlWriter set up by WriterSettings; the others use the
 * serializer's defaults.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Autodesk.Factory.Utils
{
    /// <summary>Objects kept as XML text (in drawings and files).</summary>
    public static class SerializableUtil
    {
        /// <summary>How the XML is written: indented for a reader, or compact on one line.</summary>
        public enum XmlSettings { PrettyXml, ReadableWithCDATA, Xml1_1 }

        public static string SerializeToString<T>(T value)
        {
            // The declaration written here takes the StringWriter's encoding, utf-16.
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            return writer.ToString();
        }

        public static string SerializeToString<T>(T value, XmlSettings settings, XmlSerializerNamespaces namespaces)
        {
            var text = new StringWriter();
            // Disposing the XmlWriter flushes it, so the text is read only after the using block
            // ends.
            using (var writer = XmlWriter.Create(text, WriterSettings(settings)))
                new XmlSerializer(typeof(T)).Serialize(writer, value, namespaces);
            return text.ToString();
        }

        /// <summary>
        /// XML that does not match T makes Deserialize throw InvalidOperationException.
        /// </summary>
        public static T DeserializeFromString<T>(string xml) => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));

        public static void Save<T>(T value, string fileName, XmlSettings settings)
        {
            // An existing file is overwritten.
            using (var writer = XmlWriter.Create(fileName, WriterSettings(settings)))
                new XmlSerializer(typeof(T)).Serialize(writer, value);
        }

        /// <summary>
        /// The reader takes the encoding from the file's byte order mark or declaration.
        /// </summary>
        public static T Load<T>(string fileName)
        {
            using (var reader = File.OpenRead(fileName))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>
        /// Only Xml1_1 turns indentation off; PrettyXml and ReadableWithCDATA write the same
        /// output. UTF8Encoding(false) keeps a byte order mark out of saved files.
        /// </summary>
        static XmlWriterSettings WriterSettings(XmlSettings settings) =>
            new XmlWriterSettings { Indent = settings != XmlSettings.Xml1_1, Encoding = new UTF8Encoding(false) };
    }
}
