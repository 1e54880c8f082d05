// Air device products of the CAD-plugins common data structure: the product with its size variants, and the kinds derived from it.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BelviLix.Plugins.Models.Piping;
using BelviLix.Plugins.Statistics;

namespace BelviLix.Plugins.Models.Ventilation
{
    /// <summary>A ventilation product: a product with air-side connection data.</summary>
    public abstract class VentilationProduct : DBCommon
    {
        [XmlElement("air_device_dim_data")]
        public AirDeviceDimData AirDeviceDimData { get; set; }
    }

    [XmlRoot("air_device")]
    public class AirDevice : VentilationProduct, IDatabaseSource, IStatistics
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

        public int GetSelectedVariantIndex()
        {
            return Variants.FindIndex(variant => variant.Selected == "1");
        }

        public string GetSelectedVariantProductCodeAll()
        {
            return GetSelectedVariant()?.GetProductCodeAll();
        }

        /// <summary>Gives the selected variant the id of its database record.</summary>
        public void SetSelectedVariantId(string id)
        {
            GetSelectedVariant().ID = id;
        }

        public AirDeviceVariant GetVariantById(string id)
        {
            return Variants.Find(variant => variant.ID == id);
        }

        public string StatisticsProductClass() => Class;

        public string StatisticsCustomClass() => string.Empty;

        public List<string> GetDatabaseVariantIdList()
        {
            return Variants.Select(variant => variant.ID).ToList();
        }

        /// <summary>A product handed in with its source database reads from that stream; any other from the default database.</summary>
        public DatabaseSource GetDatabaseSource()
        {
            return SourceDatabaseStream != null ? DatabaseSource.SourceDatabaseStream : DatabaseSource.DefaultQpdDatabase;
        }
    }

    public class AirDeviceVariant : ProductVariant
    {
        /// <summary>Air flow of the variant in l/s.</summary>
        [XmlElement("air_flow")]
        public float AirFlow { get; set; }

        /// <summary>Ventilation and drainage system the variant is connected to.</summary>
        [XmlElement("system_id")]
        public string SystemId { get; set; }

        [XmlElement("drainage_system_id")]
        public string DrainageSystemId { get; set; }

        /// <summary>Pressure drop of the variant at its air flow, in Pa.</summary>
        [XmlElement("pressure_drop")]
        public double PressureDrop { get; set; }

        /// <summary>Installation height offset in mm.</summary>
        [XmlElement("offset")]
        public float Offset { get; set; }

        [XmlElement("air_device_dim_data")]
        public AirDeviceDimData AirDeviceDimData { get; set; }

        [XmlElement("dp_curve")]
        public DpCurve DpCurve { get; set; }

        [XmlElement("air_dp_exponent")]
        public float AirDpExponent { get; set; } = 2f;

        [XmlArray("adp_curves")]
        [XmlArrayItem(ElementName = "curve")]
        public List<ADpCurve> ADpCurves { get; set; }

        [XmlArray("sound_generation")]
        [XmlArrayItem(ElementName = "point")]
        public List<QvDpLwPoint> SoundGeneration { get; set; }

        [XmlArray("qv_dp_points")]
        [XmlArrayItem(ElementName = "point")]
        public List<QvDpPoint> QvDpPoints { get; set; }

        [XmlElement("dlw")]
        public QvDpLwPoint Dlw { get; set; }

        [XmlArray("adlw")]
        [XmlArrayItem(ElementName = "point")]
        public List<ADlw> Adlw { get; set; }

        [XmlElement("elect_conn_data")]
        public ElectConnDimData ElectConnData { get; set; }

        [XmlArray("connection_port_sizes")]
        [XmlArrayItem(ElementName = "port")]
        public List<ConnectionPortSize> ConnectionPortSizes { get; set; }
    }

    /// <summary>A variant with water-side heating and cooling data.</summary>
    public interface IHeatingCoolingDeviceVariant
    {
        HeatingCoolingDimData HeatingDeviceDimData { get; set; }
        HeatingCoolingDimData CoolingDeviceDimData { get; set; }
        DpCurve HeatingCurve { get; set; }
        DpCurve CoolingCurve { get; set; }
    }

    [XmlRoot("climate_beam")]
    public class ClimateBeam : AirDevice
    {
        [XmlElement("heating_device_dim_data")]
        public HeatingCoolingDimData HeatingDeviceDimData { get; set; }

        [XmlElement("cooling_device_dim_data")]
        public HeatingCoolingDimData CoolingDeviceDimData { get; set; }
    }

    public class ClimateBeamVariant : AirDeviceVariant, IHeatingCoolingDeviceVariant
    {
        [XmlElement("cooling_power")]
        public double CoolingPower { get; set; }

        [XmlElement("heating_power")]
        public double HeatingPower { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem CoolingSystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem CoolingRetSystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem HeatingSystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem HeatingRetSystem { get; set; }

        [XmlElement("heating_device_dim_data")]
        public HeatingCoolingDimData HeatingDeviceDimData { get; set; }

        [XmlElement("cooling_device_dim_data")]
        public HeatingCoolingDimData CoolingDeviceDimData { get; set; }

        [XmlElement("heating_curve")]
        public DpCurve HeatingCurve { get; set; }

        [XmlElement("cooling_curve")]
        public DpCurve CoolingCurve { get; set; }
    }

    public class FanCoilVariant : AirDeviceVariant
    {
        [XmlElement("cooling_power")]
        public double CoolingPower { get; set; }

        [XmlElement("heating_power")]
        public double HeatingPower { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem CoolingSupplySystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem CoolingReturnSystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem HeatingSupplySystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem HeatingReturnSystem { get; set; }

        public bool HasCoolingFeature() => CoolingPower > 0;

        public bool HasHeatingFeature() => HeatingPower > 0;

        /// <summary>A fan coil with an air connection takes fresh air from a ventilation system.</summary>
        public bool HasFreshAirFeature() => AirDeviceDimData != null;
    }

    [XmlRoot("silencer")]
    public class Silencer : AirDevice
    {
        /// <summary>The silencer is a bend (its ports are not opposite).</summary>
        [XmlIgnore]
        public bool IsBend { get; set; }

        /// <summary>The duct elbow the silencer replaces, when it is a bend.</summary>
        [XmlIgnore]
        public string ElbowDuctUniqueId { get; set; }
    }

    [XmlRoot("flow_damper")]
    public class FlowDamper : AirDevice
    {
    }

    [XmlRoot("fire_damper")]
    public class FireDamper : AirDevice
    {
    }

    /// <summary>Duct data of one port of a product: the duct's system, shape (0 round, 1 rectangular) and size in mm, and its sizing air flow in l/s.</summary>
    public class DuctData
    {
        [XmlElement("system_id")]
        public string SystemId { get; set; }

        [XmlElement("shape_id")]
        public int ShapeId { get; set; }

        [XmlElement("diameter")]
        public double Diameter { get; set; }

        [XmlElement("width")]
        public double Width { get; set; }

        [XmlElement("height")]
        public double Height { get; set; }

        [XmlElement("air_flow")]
        public double AirFlow { get; set; }

        /// <summary>The duct elbow the data was read from, if any.</summary>
        public string ElbowDuctUniqueId { get; set; }
    }

    public class SupplyPressureDataPoint
    {
        public float FanSpeed { get; set; }
        public float Voltage { get; set; }
        public float Flow { get; set; }
        public float PressureDrop { get; set; }
    }

    public class SupplySoundGenerationDataPoint
    {
        public float FanSpeed { get; set; }
        public float Flow { get; set; }
        public float PressureDrop { get; set; }
        public float Lw63 { get; set; }
        public float Lw125 { get; set; }
        public float Lw250 { get; set; }
        public float Lw500 { get; set; }
        public float Lw1000 { get; set; }
        public float Lw2000 { get; set; }
        public float Lw4000 { get; set; }
        public float Lw8000 { get; set; }
    }
}
