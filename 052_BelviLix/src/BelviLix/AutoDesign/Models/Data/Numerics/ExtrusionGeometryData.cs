/*
 * Carries the data for an extrusion: a serialized 2D outline, a base height and a height above
 * that base. Type is fixed at Extrusion and is not serialized. Geometry returns this object as its
 * Data when its own Type is Extrusion.
 */
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// A 2D outline extruded upwards by Height from ZOffset.
    /// </summary>
    [DataContract(Name = "ExtrusionGeometryData", Namespace = "", IsReference = false)]
    public class ExtrusionGeometryData : IExtrusionGeometryData
    {
        [IgnoreDataMember]
        public GeometryType Type => GeometryType.Extrusion;

        [DataMember(Name = "Outline", EmitDefaultValue = false, IsRequired = true)]
        public Polygon2 Outline { get; set; }

        [IgnoreDataMember]
        IPolygon2 IGeometryData.Outline => Outline;

        /// <summary>
        /// ZOffset and Height are optional on the wire and stay 0 when they are absent.
        /// </summary>
        [DataMember(Name = "ZOffset", EmitDefaultValue = true, IsRequired = false)]
        public double ZOffset { get; set; }

        [DataMember(Name = "Height", EmitDefaultValue = true, IsRequired = false)]
        public double Height { get; set; }
    }
}
