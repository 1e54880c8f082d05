using System.Xml.Serialization;
namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>
    /// Adds fan text fields on top of AirDevice; neither field is written to XML.
    /// </summary>
    [XmlInclude(typeof(AirDevice))]
    [XmlInclude(typeof(Fan))]
    [XmlRoot("fan")]
    public class Fan : AirDevice
    {
        /// <summary>
        /// Human readable description of the chosen fan product.
        /// </summary>
        [XmlIgnore]
        public string FanDescription { get; set; }

        /// <summary>
        /// Duct data for each port in the fan. 
        /// </summary>
        [XmlIgnore]
        public string OriginalData { get; set; }

    }
}
