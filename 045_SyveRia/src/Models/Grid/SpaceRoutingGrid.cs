/*
 * Groups a grid with its start node and the grid positions of the start, end and target points.
 */
using SyveRia.Extensions;
using System.Collections.Generic;
using SyveRia.Interfaces.AStar;

namespace SyveRia.Models.Grid
{
	public class SpaceRoutingGrid
	{
		public SpaceGrid Grid { get; set; }
		public SpaceGridNode StartNode { get; set; }
		public IGridIndex StartPtGridPosition { get; set; }
		public List<IGridIndex> EndPtGridPositions { get; set; }
        public IGridIndex TargetPtGridPosition { get; set; }
	}
}
