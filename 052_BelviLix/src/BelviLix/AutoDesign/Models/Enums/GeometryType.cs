/*
 * Tags geometry for the Type property of IGeometry and IGeometryData, and each member serializes
 * under its own name.
 */
using System.Runtime.Serialization;

namespace BelviLix.AutoDesign.Models.Enums
{
    [DataContract(Name = nameof(GeometryType), Namespace = "", IsReference = false)]
    public enum GeometryType
    {
        [EnumMember(Value = "None")] None,
        /// <summary>
        /// IExtrusionGeometryData adds ZOffset and Height, but nothing here ties it to Extrusion,
        /// so check the data's own type before casting.
        /// </summary>
        [EnumMember(Value = "Extrusion")] Extrusion,
        [EnumMember(Value = "PointCloud")] PointCloud,
        [EnumMember(Value = "Voxel")] Voxel,
        [EnumMember(Value = "Mesh")] Mesh,
        [EnumMember(Value = "Line")] Line,
        [EnumMember(Value = "Height")] Height,
        [EnumMember(Value = "Rectangle")] Rectangle,
        [EnumMember(Value = "Insert")] Insert,
        [EnumMember(Value = "BoundingBoxData")] BoundingBoxData,
        [EnumMember(Value = "RevSurface")] RevSurface,
        [EnumMember(Value = "BrepData")] BrepData,
        [EnumMember(Value = "CurveData")] CurveData,
    }
}
