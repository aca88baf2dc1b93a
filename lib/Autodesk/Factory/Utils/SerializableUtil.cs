using System.IO;
using System.Xml.Serialization;

namespace Autodesk.Factory.Utils
{
    /// <summary>Objects kept as XML text (in drawings and files).</summary>
    public static class SerializableUtil
    {
        public static string SerializeToString<T>(T value)
        {
            var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            return writer.ToString();
        }

        public static T DeserializeFromString<T>(string xml) => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
    }
}
