using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
    /// <summary>
    /// Turns objects into XML documents and back with XmlSerializer.
    /// </summary>
    public class SerializeHelper
    {
        public static T GetObject<T>(XmlDocument doc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (XmlNodeReader reader = new XmlNodeReader(doc))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public static XmlDocument GetXmlDoc(object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            XmlDocument doc = new XmlDocument();
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, obj);
                stream.Position = 0;
                doc.Load(stream);
            }
            return doc;
        }
    }
}
