using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;

namespace BelviLix.AutoDesign.Models.Preparations.Models
{
    /// <summary>
    /// An outline edge direction (unit vector), its angle and its weight when the main direction of a space is sought.
    /// </summary>
    public class WeightedDirection
    {
        public IVector2 Direction { get; set; }

        public Angle Angle { get; set; }

        public double Weight { get; set; }
    }
}
