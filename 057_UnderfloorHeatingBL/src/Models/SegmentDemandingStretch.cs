using SyveRia.Models.Geometry;

namespace UnderfloorHeating.BL.Models
{
    /// <summary>
    /// A segment in a pattern that requires a stretch
    /// </summary>
    public class SegmentDemandingStretch
    {
        /// <summary>
        /// Start and end cells of the segment, in grid coordinates.
        /// </summary>
        public Int2 StartCell { get; set; }

        public Int2 EndCell { get; set; }

        public StretchSegmentType Type { get; set; }

        /// <summary>
        /// Grid direction in which the segment is to be stretched.
        /// </summary>
        public Int2 StretchDirection { get; set; }

        public bool FullCellStretch { get; set; }
    }
}
