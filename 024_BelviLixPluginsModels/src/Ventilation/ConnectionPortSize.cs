/*
 * XML-mapped size of a connection port: an id, a shape code, dimensions B and H, and three reserve
 * fields carried through as read.
 */
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class ConnectionPortSize
    {
        [XmlElement("id")]
        public short Id { get; set; }          

        [XmlElement("shape")]
        public short Shape { get; set; }       

        [XmlElement("b")]
        public float B { get; set; }           

        [XmlElement("h")]
        public float H { get; set; }           

        [XmlElement("reserve1")]
        public short Reserve1 { get; set; }      

        [XmlElement("reserve2")]
        public int Reserve2 { get; set; }      

        [XmlElement("reserve3")]
        public float Reserve3 { get; set; }    
    }
}
