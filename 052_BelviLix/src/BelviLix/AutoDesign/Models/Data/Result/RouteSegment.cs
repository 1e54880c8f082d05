using System.Diagnostics;
using System.Runtime.Serialization;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;

namespace BelviLix.AutoDesign.Models.Data.Result
{
    /// <summary>
    /// Data contract for a straight segment between two route points. Direction and Length are
    /// never stored; they are recomputed from the positions.
    /// </summary>
    [DataContract(Name = "RouteSegment", Namespace = "", IsReference = false)]
    [DebuggerDisplay("Length={Length}, Direction={Direction}, Start=({Start}), End=({End})")]
    public class RouteSegment : IRouteSegment
    {
        public RouteSegment()
        {
            // Both ends start as fresh points, so Length and Direction can be read before anything
            // is assigned.
            this.Start = new RoutePoint();
            this.End = new RoutePoint();
        }
        public RouteSegment(Vector3 startPos, Vector3 endPos)
        {
            // Both ends share the start-to-end unit direction; for (0,0,0) to (3,4,0) that is
            // (0.6,0.8,0) and Length is 5.
            var dir = Vector3.Subtract(endPos, startPos);
            dir = Vector3.Normalize(dir);

            this.Start = new RoutePoint(startPos, dir);
            this.End = new RoutePoint(endPos, dir);
        }

        /// <summary>
        /// The given points are kept as they are, and their directions are not checked against the
        /// positions.
        /// </summary>
        public RouteSegment(RoutePoint start, RoutePoint end)
        {
            this.Start = start;
            this.End = end;
        }

        /// <summary>
        /// Starting point of the segment.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "Start")]
        public RoutePoint Start { get; set; }
        /// <summary>
        /// Explicit interface members expose the concrete points through the read-only interface
        /// types.
        /// </summary>
        [IgnoreDataMember]
        IRoutePoint IRouteSegment.Start => Start;

        /// <summary>
        /// End point of the segment.
        /// </summary>
        [DataMember(EmitDefaultValue = false, IsRequired = true, Name = "End")]
        public RoutePoint End { get; set; }
        [IgnoreDataMember]
        IRoutePoint IRouteSegment.End => End;

        /// <summary>
        /// Normalized world space vector that represents the direction for this segment, based on the start
        /// and end positions.
        /// </summary>
        [IgnoreDataMember]
        public Vector3 Direction => Vector3.Normalize(Vector3.Subtract(this.End.Position, this.Start.Position));

        /// <summary>
        /// Length of this segment.
        /// </summary>
        [IgnoreDataMember]
        public double Length => Vector3.Subtract(this.End.Position, this.Start.Position).Length();
    }
}
