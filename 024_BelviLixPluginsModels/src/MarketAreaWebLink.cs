/*
 * Web link for one market area, read from the area and url XML attributes or JSON properties.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BelviLix.Plugins.Models
{
    public class MarketAreaWebLink
    {
        [XmlAttribute("area")]
        [JsonProperty("area")]
        public string MarketArea { get; set; }

        [XmlAttribute("url")]
        [JsonProperty("url")]
        public string WebLink { get; set; }
    }
}
