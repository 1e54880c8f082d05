using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// Fan variant based on the CAD-plugins common data structure, extended with fan specific data.
    /// 
    /// Serializable.
    /// </summary>
    public class FanVariant : AirDeviceVariant
    {
        /// <summary>
        /// Supply pressure data points of the fan.
        /// </summary>
        [XmlArray("supply_pressure_data")]
        [XmlArrayItem(ElementName = "point")]
        public List<SupplyPressureDataPoint> SupplyPressureData { get; set; }

        /// <summary>
        /// Supply sound generation data points of the fan.
        /// </summary>
        [XmlArray("supply_sound_generation")]
        [XmlArrayItem(ElementName = "point")]
        public List<SupplySoundGenerationDataPoint> SupplySoundGeneration { get; set; }

        /// <summary>
        /// Weight of the fan in kg.
        /// </summary>
        [XmlElement("weight_kg")]
        public float Weight { get; set; }
    }
}
