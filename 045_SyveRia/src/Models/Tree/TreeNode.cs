/*
 * Stores one search state: a path, its neighbour frontier, the targets still to reach and the
 * targets already reached. The constructor registers the node as a child of its parent, starts
 * from a copy of the parent's reached targets and adds its own last path point when that point is
 * one of the given targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Interfaces;
using SyveRia.Models.Geometry;

namespace SyveRia.Models.Tree
{
    public class TreeNode
    {
        public Int2 CNode { get; set; }
        public List<Int2> CPath { get; set; } = new List<Int2>();
        public List<Int2> CNeighborPath { get; set; } = new List<Int2>();
        public List<Int2> CReachedTargetPoints { get; set; } = new List<Int2>();
        public List<Int2> CTargetPoints { get; set; } = new List<Int2>();
        private List<TreeNode> _children = new List<TreeNode>();

        private TreeNode _parent;

        public TreeNode(TreeNode parent, List<Int2> c_path, List<Int2> c_neighbor_path, List<Int2> c_target_points)
        {
            _parent = parent;
            if (_parent != null)
            {
                _parent._children.Add(this);
                CReachedTargetPoints = parent.CReachedTargetPoints.ToList();
            }

            CPath = c_path.ToList();
            CNeighborPath = c_neighbor_path.ToList();
            // c_path must be non-empty; the node's cell is the last point of its path.
            CNode = CPath.Last();
            // The remaining targets exclude the whole path, while the reached-target check below
            // uses the unfiltered list.
            CTargetPoints = c_target_points.Except(c_path).ToList();
            if (c_target_points.Any(c => c.Equals(CNode)))
            {
                CReachedTargetPoints.Add(CNode);
            }
        }
    }

}
