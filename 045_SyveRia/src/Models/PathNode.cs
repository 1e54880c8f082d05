using System.Collections.Generic;
using Priority_Queue;
using SyveRia.Models.Geometry;

namespace SyveRia.Models
{
    /// <summary>
    /// A partial room-fill path in the branch-and-bound queue, with its cost and visited cells.
    /// </summary>
    public class PathNode : FastPriorityQueueNode
    {
        public PathNode(List<Int2> path, double pathCost)
        {
            Path = path;
            PathCost = pathCost;
            VisitedCells = new HashSet<Int2>(path);
        }

        /// <summary>The parent's path extended by one cell.</summary>
        public PathNode(PathNode parent, Int2 next, double pathCost)
            : this(new List<Int2>(parent.Path) { next }, pathCost)
        {
        }

        public List<Int2> Path { get; }
        public double PathCost { get; set; }
        public HashSet<Int2> VisitedCells { get; }
    }
}
