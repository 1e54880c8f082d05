using System.Collections.Generic;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// One straight run of a grid route, between two turns.
    /// </summary>
    public class RouteTurnPointInfo
    {
        public Int2 StartCell { get; set; }
        public Int2 EndCell { get; set; }
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public int Length { get; set; }
        public Int2 Direction { get; set; }
        public List<Int2> ContainedCells { get; set; }
        public bool IsInInnerCells { get; set; }
    }
}
