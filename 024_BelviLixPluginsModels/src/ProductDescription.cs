/*
 * Product description text in one language, mapped to lang and value attributes in XML and
 * properties in JSON.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BelviLix.Plugins.Models
{
    public class ProductDescription
    {
        [XmlAttribute("lang")]
        [JsonProperty("lang")]
        public string Language { get; set; }

        [XmlAttribute("value")]
        [JsonProperty("value")]
        public string Description { get; set; }
    }
}
