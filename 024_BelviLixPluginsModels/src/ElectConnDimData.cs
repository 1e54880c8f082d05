/*
 * Electrical connection data read from XML elements: connection id, phase count, voltage, power,
 * current and power factor (cos phi).
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    public class ElectConnDimData
    {
        [XmlElement("id")]
        public short ConnId { get; set; }
        [XmlElement("phases")]
        public short Phases { get; set; }
        [XmlElement("voltage")]
        public float Voltage { get; set; }
        [XmlElement("power")]
        public float Power { get; set; }
        [XmlElement("current")]
        public float Current { get; set; }
        [XmlElement("cos_phi")]
        public float CosPhi { get; set; }
    }
}
