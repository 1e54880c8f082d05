// One named value of a product's additional parameters.
using System.Xml.Serialization;

namespace BelviLix.Plugins.Common
{
    public class KeyValueItem
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
