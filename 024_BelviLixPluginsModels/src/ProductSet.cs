/*
 * XML root product_set holding product instances and air devices. The XmlArrayItem attributes map
 * each element name to a type. On reading, an element such as airdev_instance or fire_damper
 * becomes that subtype. On writing, each item gets the element name of its runtime type, so a
 * subtype not listed here cannot be written.
 */
using BelviLix.Plugins.Models.Spaces;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models
{
    [XmlRoot("product_set")]
    public class ProductSet
    {
        [XmlArray("product_instances")]
        [XmlArrayItem(typeof(ProductInstance), ElementName = "instance")]
        [XmlArrayItem(typeof(AirDeviceInstance), ElementName = "airdev_instance")]
        [XmlArrayItem(typeof(ClimateBeamInstance), ElementName = "cbeam_instance")]
        public List<ProductInstance> ProductInstances { get; set; } = new List<ProductInstance>();


        /// <summary>
        /// Projects air devices.
        /// </summary>
        [XmlArray("products")]
        [
            XmlArrayItem(typeof(Ventilation.AirDevice), ElementName = "air_device"),
            XmlArrayItem(typeof(Ventilation.ClimateBeam), ElementName = "climate_beam"),
            XmlArrayItem(typeof(Ventilation.FlowDamper), ElementName = "flow_damper"),
            XmlArrayItem(typeof(Ventilation.FireDamper), ElementName = "fire_damper"),
        ]
        public List<Ventilation.AirDevice> AirDevices { get; set; } = new List<Ventilation.AirDevice>();
    }
}
