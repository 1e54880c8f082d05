/*
 * Describes a 2D coordinate system by its two axis vectors and exposes them through
 * ICoordinateSystem2D, which ResultMetaData reports as the system a result used. The constructor
 * stores the axes as given: nothing normalizes them or checks that they are perpendicular.
 */
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    public interface ICoordinateSystem2D
    {
        IVector2 XAxis { get; }
        IVector2 YAxis { get; }
    }

    /// <summary>
    /// A 2D coordinate system given by its X and Y axes in world coordinates.
    /// </summary>
    [DataContract(Name = "CoordinateSystem2D", Namespace = "", IsReference = false)]
    public class CoordinateSystem2D : ICoordinateSystem2D
    {
        public CoordinateSystem2D() { }

        public CoordinateSystem2D(Vector2 xAxis, Vector2 yAxis)
        {
            XAxis = xAxis;
            YAxis = yAxis;
        }

        [DataMember(Name = "XAxis", EmitDefaultValue = true, IsRequired = true)]
        public Vector2 XAxis { get; set; }

        [DataMember(Name = "YAxis", EmitDefaultValue = true, IsRequired = true)]
        public Vector2 YAxis { get; set; }

        /// <summary>
        /// The explicit implementation returns the axes as IVector2, while the class keeps the
        /// concrete Vector2 type for serialization.
        /// </summary>
        [IgnoreDataMember]
        IVector2 ICoordinateSystem2D.XAxis => XAxis;

        [IgnoreDataMember]
        IVector2 ICoordinateSystem2D.YAxis => YAxis;
    }
}
