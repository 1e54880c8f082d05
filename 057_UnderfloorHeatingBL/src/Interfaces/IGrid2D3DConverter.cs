using SyveRia.Extensions;
using SyveRia.Models.Geometry;
using System.Collections.Generic;

namespace UnderfloorHeating.BL.Interfaces
{
    /// <summary>
    /// Maps cells between the 2D grid and the 3D grid nodes.
    /// </summary>
    public interface IGrid2D3DConverter
    {

        /// <summary>
        /// Get the first 3D cell which corresponds to the 2D cell
        /// </summary>
        /// <param name="cell2D">2D cell</param>
        /// <param name="gridNodes">Grid 3D nodes</param>
        SpaceGridNode Get3DCell(Int2 cell2D, List<SpaceGridNode> gridNodes);

        /// <summary>
        /// Get the 2D cell for the 3D node
        /// </summary>
        Int2 Get2DCell(SpaceGridNode node);
    }
}
