/*
 * Holds an immutable pair of 3D corners, or the shared Nill instance that marks the absence of a
 * box. The private constructor lets Nill be built with IsNill set. Nill's Min and Max are zero
 * vectors, so check IsNill before reading them.
 */
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Data.Numerics
{
    /// <summary>
    /// An axis-aligned 3D box; Nill stands for no box.
    /// </summary>
    public class BoundingBox3 : IBoundingBox3
    {
        public static readonly BoundingBox3 Nill = new BoundingBox3 { IsNill = true };

        private BoundingBox3() { }

        public BoundingBox3(Vector3 min, Vector3 max)
        {
            Min = min;
            Max = max;
        }

        public Vector3 Min { get; private set; }

        public Vector3 Max { get; private set; }

        public bool IsNill { get; private set; }

        IVector3 IBoundingBox3.Min => Min;

        IVector3 IBoundingBox3.Max => Max;
    }
}
