// XML (de)serialization of the plug-in models with XmlSerializer.
using System;
using System.IO;
using System.Xml.Serialization;

namespace BelviLix.Plugins
{
    public static class XmlSerializeUtils
    {
        public static string SerializeObject(object value, params Type[] extraTypes)
        {
            XmlSerializer serializer = new XmlSerializer(value.GetType(), extraTypes);
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T DeserializeObject<T>(string xml, params Type[] extraTypes)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T), extraTypes);
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
