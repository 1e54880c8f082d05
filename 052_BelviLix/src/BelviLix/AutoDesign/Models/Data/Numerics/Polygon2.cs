/*
 * Stores an outline's vertices as a list of concrete Vector2 and exposes them as IVector2 through
 * IPolygon2. Both constructors leave a non-null list, and the enumerable one copies the input into
 * a new list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// A 2D outline given by its vertices in order; the closing edge is implied.
    /// </summary>
    [DataContract(Name = "Polygon2", Namespace = "", IsReference = false)]
    public class Polygon2 : IPolygon2
    {
        public Polygon2()
        {
            Vertices = new List<Vector2>();
        }

        public Polygon2(IEnumerable<Vector2> vertices)
        {
            Vertices = vertices.ToList();
        }

        [DataMember(Name = "Vertices", EmitDefaultValue = false, IsRequired = true)]
        public List<Vector2> Vertices { get; set; }

        /// <summary>
        /// Returns null instead of throwing when Vertices has been set to null.
        /// </summary>
        [IgnoreDataMember]
        IEnumerable<IVector2> IPolygon2.Vertices => Vertices?.Cast<IVector2>();
    }
}
