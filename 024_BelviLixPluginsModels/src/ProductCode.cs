/*
 * Product code for one market area, stored as area and value attributes in XML and as properties
 * in JSON.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BelviLix.Plugins.Models
{
    public class ProductCode
    {
        [XmlAttribute("area")]
        [JsonProperty("area")]
        public string Area { get; set; }
        
        [XmlAttribute("value")]
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
