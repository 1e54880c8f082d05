using System.Collections.Generic;
using MathNet.Spatial.Euclidean;

namespace SyveRia.Extensions
{
    /// <summary>
    /// The pieces of reference paths that lie in one room.
    /// </summary>
    public class RoomReferencePaths
    {
        public string RoomCode { get; set; }
        public Polygon2D RoomPolygon2D { get; set; }
        public List<RoomReferenceSegment> ReferenceSegments { get; set; } = new List<RoomReferenceSegment>();
    }
}
