/*
 * Maps between 2D grid cells and 3D space-grid nodes by X and Y alone, ignoring Z; Get3DCell scans
 * the nodes and returns the first match, or null.
 */
using System.Collections.Generic;
using SyveRia.Extensions;
using SyveRia.Models.Geometry;
using System.Linq;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class Grid2D3DConverter : IGrid2D3DConverter
    {
        public SpaceGridNode Get3DCell(Int2 cell2D, List<SpaceGridNode> gridNodes)
        {
            return gridNodes.FirstOrDefault(node3D => Get2DCell(node3D) == cell2D);
        }

        public Int2 Get2DCell(SpaceGridNode node)
        {
            if (node == null)
                return null;
            return new Int2(node.Position.X, node.Position.Y);
        }
    }
}
