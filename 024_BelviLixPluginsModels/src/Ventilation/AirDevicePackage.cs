// An outdoor/exhaust air device package with its roof inlet, as the Connect code (031) builds it from the selection tool and the plug-in's package view edits it.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelviLix.Plugins.Statistics;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>The roof inlet of a roof cowl package: one product with a single variant.</summary>
    [XmlRoot("roof_inlet")]
    public class RoofInlet : DBCommon, IStatistics
    {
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

    [XmlRoot("air_device_package")]
    public class AirDevicePackage : IStatistics
    {
        public List<AirDevice> Devices { get; set; } = new List<AirDevice>();

        public string UserCode { get; set; }

        /// <summary>Installation height of the package's devices in mm.</summary>
        public double HeightLevel { get; set; }

        public double OutdoorAirflow { get; set; }

        public string OutdoorSystemID { get; set; }

        public double ExhaustAirflow { get; set; }

        public string ExhaustSystemID { get; set; }

        public RoofInlet Inlet { get; set; }

        public string InletUserCode { get; set; }

        /// <summary>An info text is written beside the inserted package.</summary>
        public bool CreateInfoText { get; set; }

        public bool IncludesExhaustDevice => Devices.Any(device => device.Class == "dExhaustType");

        public bool IncludesOutdoorDevice => Devices.Any(device => device.Class == "dOutdoorType");

        public bool IncludesRoofInlet => Inlet != null;

        public bool IncludesRoofInletPart => Inlet != null && Inlet.IsModelReadyToInsert();

        public string StatisticsProductClass() => Devices.FirstOrDefault()?.Class;

        public string StatisticsCustomClass() => string.Empty;
    }
}
