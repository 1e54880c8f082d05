// Air-device products made of several parts: fan coils, roof inlets and the device packages that combine a roof cowl with its inlets.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelviLix.Plugins.Statistics;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlRoot("fan_coil")]
    public class FanCoil : AirDevice
    {
    }

    /// <summary>The roof inlet of a roof cowl package: one product with a single variant.</summary>
    [XmlRoot("roof_inlet")]
    public class RoofInlet : DBCommon, IStatistics
    {
        [XmlElement("variant")]
        public ProductVariant Variant { get; set; }

        [XmlIgnore]
        public ProductVariant GetVariant => Variant;

        /// <summary>True when the inlet comes with its own geometry model to insert.</summary>
        public bool IsModelReadyToInsert()
        {
            return !string.IsNullOrEmpty(GeometryModelBase64Encoded);
        }

        public string StatisticsProductClass() => Class;

        public string StatisticsCustomClass() => string.Empty;
    }

    /// <summary>A roof cowl package: the exhaust and outdoor air devices on a roof, with their roof inlet.</summary>
    [XmlRoot("air_device_package")]
    public class AirDevicePackage : IStatistics
    {
        [XmlArray("devices")]
        [XmlArrayItem(ElementName = "air_device")]
        public List<AirDevice> Devices { get; set; } = new List<AirDevice>();

        [XmlElement("roof_inlet")]
        public RoofInlet Inlet { get; set; }

        [XmlElement("user_code")]
        public string UserCode { get; set; }

        [XmlElement("inlet_user_code")]
        public string InletUserCode { get; set; }

        /// <summary>Installation height in mm.</summary>
        [XmlElement("height_level")]
        public int HeightLevel { get; set; }

        [XmlElement("exhaust_airflow")]
        public double ExhaustAirflow { get; set; }

        [XmlElement("outdoor_airflow")]
        public double OutdoorAirflow { get; set; }

        [XmlElement("exhaust_system_id")]
        public string ExhaustSystemID { get; set; }

        [XmlElement("outdoor_system_id")]
        public string OutdoorSystemID { get; set; }

        /// <summary>An info text is written beside the inserted package.</summary>
        [XmlElement("create_info_text")]
        public bool CreateInfoText { get; set; }

        public bool IncludesExhaustDevice => Devices.Any(device => device.Class == "dExhaustType");

        public bool IncludesOutdoorDevice => Devices.Any(device => device.Class == "dOutdoorType");

        public bool IncludesRoofInlet => Inlet != null;

        public bool IncludesRoofInletPart => Inlet != null && Inlet.IsModelReadyToInsert();

        public string StatisticsProductClass() => Devices.FirstOrDefault()?.Class;

        public string StatisticsCustomClass() => string.Empty;
    }
}
