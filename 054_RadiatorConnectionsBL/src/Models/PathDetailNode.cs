/*
 * A path node that links back to its predecessor and stores the grid points walked from it.
 * Following the links rebuilds the whole detailed path as segments or as one flat list.
 */
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace RadiatorConnections.BL.Models
{
    /// <summary>
    /// A path node that also keeps the detailed path from its previous node
    /// </summary>
    public class PathDetailNode : PathNode
    {
        /// <summary>
        /// Null for the first node of a chain, which ends the recursion in DetailedPathSegments.
        /// </summary>
        private PathDetailNode previousNode = null;

        /// <summary>
        /// Filled once by the linking constructor; the first-node constructor leaves it empty.
        /// </summary>
        public List<Int2> DetailedPathFromPrevious { get; private set; } = new List<Int2>();

        public PathDetailNode(List<Int2> ptList, double pathCost) : base(ptList, pathCost)
        {
        }

        public PathDetailNode(List<Int2> ptList, PathDetailNode prevNode, List<Int2> dptList, double pathCost) : base(ptList, pathCost)
        {
            previousNode = prevNode;
            DetailedPathFromPrevious.AddRange(dptList);
        }

        /// <summary>
        /// Recurses to the first node and builds a new list on every get. The first node adds no
        /// segment, so a chain A, B, C gives two segments: B's points, then C's.
        /// </summary>
        public List<List<Int2>> DetailedPathSegments
        {
            get
            {
                if (previousNode == null) return new List<List<Int2>>();

                var path = previousNode.DetailedPathSegments;
                // ToList copies the points, so callers who change the result leave this node's
                // list intact.
                path.Add(DetailedPathFromPrevious.ToList());
                return path;
            }
        }

        /// <summary>
        /// Joins the segments from start to end; a first node yields an empty list.
        /// </summary>
        public List<Int2> DetailedPath
        {
            get
            {
                var dPath = new List<Int2>();
                this.DetailedPathSegments.ForEach(ptList => dPath.AddRange(ptList));
                return dPath;
            }
        }

    }

}
