// Products placed in a space (room), as listed in a product set.
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using BelviLix.Plugins.Common;

namespace BelviLix.Plugins.Models.Spaces
{
    public class ProductInstance
    {
        /// <summary>What is to be done with the instance. New/Modify and OPERATION_* are the names other tools give the same operations.</summary>
        public enum OperationType
        {
            NoOperation = 0,
            Insert = 1,
            Update = 2,
            Replace = 3,
            Delete = 4,
            New = Insert,
            Modify = Update,
            OPERATION_INSERT = Insert,
            OPERATION_UPDATE = Update,
            OPERATION_REPLACE = Replace,
            OPERATION_DELETE = Delete
        }

        /// <summary>Drawing handle (AutoCAD) or element id of the placed product.</summary>
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("operation")]
        public OperationType Operation { get; set; }

        [XmlIgnore]
        public bool CanExecuteOperation { get; set; } = true;

        [XmlElement("included")]
        public bool? Included { get; set; }

        [XmlElement("family_id")]
        public string FamilyId { get; set; }

        [XmlElement("variant_id")]
        public string VariantId { get; set; }

        [XmlElement("user_code")]
        public string UserCode { get; set; }

        [XmlElement("mark")]
        public string Mark { get; set; }

        [XmlElement("system_id")]
        public string SystemId { get; set; }

        [XmlElement("space_name")]
        public string SpaceName { get; set; }

        [XmlElement("position")]
        public Point3D Position { get; set; }

        [XmlElement("direction")]
        public Point3D Direction { get; set; }

        [XmlElement("normal")]
        public Point3D Normal { get; set; }

        /// <summary>The product is no longer in the drawing.</summary>
        [XmlElement("deleted")]
        public bool Deleted { get; set; }

        [XmlArray("additional_properties")]
        [XmlArrayItem(ElementName = "property")]
        public List<KeyValueItem> AdditionalProperties { get; set; }

        /// <summary>True when the other instance is the same product variant in the same system, so it can be updated in place.</summary>
        public bool Compare(ProductInstance other)
        {
            return other != null && FamilyId == other.FamilyId && VariantId == other.VariantId && SystemId == other.SystemId;
        }
    }

    public class AirDeviceInstance : ProductInstance
    {
        /// <summary>Air flow in l/s.</summary>
        [XmlElement("air_flow")]
        public double AirFlow { get; set; }

        /// <summary>Pressure drop in Pa.</summary>
        [XmlElement("pressure_drop")]
        public double PressureDrop { get; set; }

        /// <summary>The pressure drop is kept as set instead of calculated.</summary>
        [XmlElement("lock_dp")]
        public bool LockDp { get; set; }
    }

    public class ClimateBeamInstance : AirDeviceInstance
    {
        [XmlElement("cooling_power")]
        public double CoolingPower { get; set; }

        [XmlElement("heating_power")]
        public double HeatingPower { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem CoolingSystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem CoolinRetSystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem HeatingSystem { get; set; }

        [XmlIgnore]
        public BelviLixProjectSystem HeatingRetSystem { get; set; }
    }
}
