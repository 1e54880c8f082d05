// Air device products of the CAD-plugins common data structure: the product with its size variants, and the kinds derived from it.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BelviLix.Plugins.Models.Ventilation
{
    [XmlRoot("air_device")]
    public class AirDevice : DBCommon
    {
        [XmlArray("variants")]
        [XmlArrayItem(typeof(AirDeviceVariant), ElementName = "variant")]
        public List<AirDeviceVariant> Variants { get; set; } = new List<AirDeviceVariant>();

        /// <summary>Size index of the selected variant within its product family, as the add-on counts it.</summary>
        [XmlIgnore]
        public uint VariantSizeIndex { get; set; }

        /// <summary>The variant selected by the user ("1"), or null.</summary>
        public AirDeviceVariant GetSelectedVariant()
        {
            return Variants.Find(variant => variant.Selected == "1");
        }

        public string GetSelectedVariantUserCode()
        {
            return GetSelectedVariant()?.UserCode;
        }

        /// <summary>The selected variant's "collarlength" geometry model parameter in mm, or 0 when it has none.</summary>
        public int GetCollarLengthFromQmodelParams()
        {
            AirDeviceVariant variant = GetSelectedVariant();
            return variant != null && variant.GetGeometryModelParameterValue("collarlength", out short length) ? length : 0;
        }
    }

    public class AirDeviceVariant : ProductVariant
    {
        /// <summary>Air flow of the variant in l/s.</summary>
        [XmlElement("air_flow")]
        public double AirFlow { get; set; }
    }

    [XmlRoot("climate_beam")]
    public class ClimateBeam : AirDevice
    {
    }

    public class ClimateBeamVariant : ProductVariant
    {
    }

    public class FanCoilVariant : ProductVariant
    {
    }

    [XmlRoot("flow_damper")]
    public class FlowDamper : AirDevice
    {
    }

    [XmlRoot("fire_damper")]
    public class FireDamper : AirDevice
    {
    }

    /// <summary>Duct data of one port of a product.</summary>
    public class DuctData
    {
    }

    public class SupplyPressureDataPoint
    {
    }

    public class SupplySoundGenerationDataPoint
    {
    }
}
