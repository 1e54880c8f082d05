// An outdoor/exhaust air device package with its roof inlet, as the Connect code (031) builds it from the selection tool.
using System.Collections.Generic;

namespace BelviLix.Plugins.Models.Ventilation
{
    public class RoofInlet : DBCommon
    {
        public ProductVariant Variant { get; set; }
    }

    public class AirDevicePackage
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
    }
}
