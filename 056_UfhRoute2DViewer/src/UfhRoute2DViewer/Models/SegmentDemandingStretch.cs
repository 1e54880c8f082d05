/*
 * Data holder for a stretch from a start cell to an end cell, with its kind, direction and
 * full-cell flag.
 */
namespace UfhRoute2DViewer.Models
{
    using SyveRia.Models.Geometry;

    public class SegmentDemandingStretch
    {
        public Int2 StartCell { get; set; }
        public Int2 EndCell { get; set; }
        public StretchSegmentType Type { get; set; }
        public Int2 StretchDirection { get; set; }
        public bool FullCellStretch { get; set; }
    }
}
