/*
 * Turns a routing space into grid parameters. The node counts along each axis come from the
 * dimension calculator, given the cell length, the space size and the 2D flag.
 */
using System.Collections.Generic;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Models;
using SyveRia.Models.AStar.Grid;

namespace SyveRia.Services.AStar
{
  public class SpaceGridParamsProvider : ISpaceGridParamsProvider
  {
    private readonly IGridDimensionCalculator _gridDimensionCalculator;

    public SpaceGridParamsProvider(IGridDimensionCalculator  gridDimensionCalculator)
    {
      _gridDimensionCalculator = gridDimensionCalculator;
    }

    public SpaceGridParams GetSpaceGridParams(AutoRouterSpace space, McRoutingOptions options, List<Obstacle> obstacles)
    {
      var gridLength = space.GridLength;
      var (nrNodesWidth, nrNodesHeight, nrNodesDepth) =
        _gridDimensionCalculator.GetGridDimensions(gridLength, space.Size, options.Use2D);

      // Grid index (0,0,0) is anchored at the space's left-bottom point. Each index step is one
      // GridLength, the same length used to count the nodes.
      return new SpaceGridParams(space, options, obstacles)
      {
        Width = nrNodesWidth,
        Height = nrNodesHeight,
        Depth = nrNodesDepth,
        ReferencePosition = new GridIndex(0, 0, 0),
        ReferenceAbsolutePoint = space.LeftBottomPoint,
        GridCellSize = space.GridLength
      }
      ;
    }
  }
}
