// XML (de)serialization of the plug-in models with XmlSerializer.
using System;
using System.IO;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.Ventilation;

namespace BelviLix.Plugins
{
    public static class XmlSerializeUtils
    {
        public static string SerializeObject(object value, params Type[] extraTypes)
        {
            // The serializer is built for the runtime type of value, not the declared one, so a
            // derived model writes its own elements; a null value throws here.
            XmlSerializer serializer = new XmlSerializer(value.GetType(), extraTypes);
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                // Because the text goes through a StringWriter, the XML declaration names utf-16
                // as the encoding.
                return writer.ToString();
            }
        }

        public static T DeserializeObject<T>(string xml, params Type[] extraTypes)
        {
            // extraTypes must list any derived types that can appear in T's members, or
            // XmlSerializer rejects them.
            XmlSerializer serializer = new XmlSerializer(typeof(T), extraTypes);
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>The air device stored as XML on a drawing object, of the kind its root element names; null for any other XML.</summary>
        public static AirDevice DeserializeToProduct(string xml)
        {
            // The types are tried in this order, and the first whose root element matches wins.
            foreach (Type type in new[] { typeof(AirDevice), typeof(ClimateBeam), typeof(FlowDamper), typeof(FireDamper), typeof(Silencer), typeof(Fan), typeof(FanCoil) })
            {
                XmlSerializer serializer = new XmlSerializer(type);
                // Each attempt opens a new reader, so every check starts at the start of the text.
                using (var reader = System.Xml.XmlReader.Create(new StringReader(xml)))
                {
                    if (serializer.CanDeserialize(reader))
                        return (AirDevice)serializer.Deserialize(reader);
                }
            }
            return null;
        }
    }
}
