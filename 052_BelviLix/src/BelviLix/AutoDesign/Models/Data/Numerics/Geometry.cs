using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// The geometry of a space object: its type and the data for that type.
    /// </summary>
    [DataContract(Name = "Geometry", Namespace = "", IsReference = false)]
    public class Geometry : IGeometry
    {
        [DataMember(Name = "Type", EmitDefaultValue = false, IsRequired = true)]
        public string TypeStr
        {
            get => Type.ToString();
            set => Type = GeometryType.TryParse(value, true, out GeometryType v) ? v : GeometryType.None;
        }

        [IgnoreDataMember]
        public GeometryType Type { get; set; }

        [DataMember(Name = "ExtrusionData", EmitDefaultValue = false, IsRequired = false)]
        public ExtrusionGeometryData ExtrusionData { get; set; }

        /// <summary>
        /// The data that belongs to Type; null for types that carry none.
        /// </summary>
        [IgnoreDataMember]
        public IGeometryData Data => Type == GeometryType.Extrusion ? ExtrusionData : null;
    }
}
