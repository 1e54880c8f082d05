/*
 * Builds grid nodes on demand and caches them, holding null for cells that are not usable. The
 * constructor prepares creation arguments for every (x, y, z) cell once. GetSpaceGridNodeAt builds
 * a node from those arguments the first time an index is asked for. UpdateGridCells changes the
 * extra obstacles on the arguments and evicts the affected cached nodes, so they are rebuilt with
 * the new obstacles on their next lookup. Every read and write of the cache goes through
 * _nodeCacheLock.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Models;
using SyveRia.Models.AStar.Grid;
using SyveRia.Models.Parameters;
using MoreLinq;

namespace SyveRia.Services.AStar
{
  internal class SpaceGridNodeProvider : ISpaceGridNodeProvider<SpaceGridNode>
  {
    private readonly IHoleChecker _holeChecker;
    private readonly IAreaChecker _areaChecker;
    private readonly IGridCellMakerService _gridCellMaker;

    private SpaceGrid _grid;

    /// <summary>
    /// Keyed by grid index, with capacity preset to width*height*depth. A cell that fails the area,
    /// height or hole test is stored as null, so it is not checked again until it is evicted.
    /// </summary>
    private readonly Dictionary<IGridIndex, SpaceGridNode> _nodeCache;
    private object _nodeCacheLock = new object();
    /// <summary>
    /// Holds one entry per cell, indexed [x, y, z]. The constructor fills it, and afterwards only
    /// UpdateGridCells changes its entries in place.
    /// </summary>
    private CreateCellArgs[,,] _createArgs;

    public SpaceGridNodeProvider(SpaceGrid grid, AutoRouterSpace space, int nrNodesWidth, int nrNodesHeight, int nrNodesDepth, McRoutingOptions options, List<Obstacle> obstacles)
    {
      _grid = grid;
      _holeChecker = SyveRiaModule.Container.Resolve<IHoleChecker>();
      _areaChecker = SyveRiaModule.Container.Resolve<IAreaChecker>();
      _gridCellMaker = SyveRiaModule.Container.Resolve<IGridCellMakerService>();
      var cacheSize = nrNodesWidth * nrNodesHeight * nrNodesDepth;
      _nodeCache = new Dictionary<IGridIndex, SpaceGridNode>(cacheSize);

      InitCellCreationArguments(space, options, nrNodesWidth, nrNodesHeight, nrNodesDepth, grid, obstacles);
    }

    public virtual IGridCellMakerService GridCellMakerService => _gridCellMaker;

    /// <summary>
    /// Attaching the new obstacles to all cells and evicting the cached ones makes those nodes be
    /// rebuilt on next access.
    /// </summary>
    public void UpdateGridCells(IEnumerable<Obstacle> addObstacles)
    {
      var updateCells = new HashSet<IGridIndex>();
      // This takes _nodeCacheLock, which the other cache methods use.
      lock (_nodeCacheLock)
      {
        // A cached cell is skipped when there are no new obstacles and it had none before, so
        // clearing obstacles that were never set evicts nothing.
        _nodeCache.ForEach(kvp =>
        {
          var createArgs = GetCreateArgs(kvp.Key);
              if (createArgs == null) 
                return;
              if (addObstacles == null || !addObstacles.Any()) 
                if (!(createArgs?.AdditionalObstacles?.Any() == true))
                  return;
              createArgs.AdditionalObstacles = addObstacles?.ToList();
          updateCells.Add(kvp.Key);
        });
        // Every cell gets its own copy of the list, uncached cells included, so nodes built later
        // already see the new obstacles.
        foreach (var args in _createArgs)
          if (args != null)
            args.AdditionalObstacles = addObstacles?.ToList();
      }
      
      RemoveNodesFromCache(updateCells.ToList());
    }
    /// <summary>
    /// Get/Create the node at this Gridindex
    /// </summary>
    public SpaceGridNode GetSpaceGridNodeAt(IGridIndex index)
    {
      SpaceGridNode node;
      
        // The cell is built outside the lock. If two callers miss on the same index at once, both
        // build it and the later write wins. An index beyond the grid dimensions makes
        // GetCreateArgs throw IndexOutOfRangeException.
        if (!IsNodeInCache(index))
        {
          var args = GetCreateArgs(index);
          if (args != null)
          {
            var newNode = CreateCellNode(args);
            // A null node is cached as well, so the final lookup returns null for that cell.
            AddNodeToCache(index, newNode);
          }

        }

      lock (_nodeCacheLock)
        _nodeCache.TryGetValue(index, out node);
      return node;
    }

    private void InitCellCreationArguments(AutoRouterSpace space, McRoutingOptions options, int nrNodesWidth, int nrNodesHeight, int nrNodesDepth, SpaceGrid grid, List<Obstacle> offsettedObstacles)
    {
      // Indices are flattened in x-major order. For example, a 2x3x4 grid gives 24 keys, and
      // (1,2,3) lands at 1*12 + 2*4 + 3 = 23.
      var gridIndices = new GridIndex[nrNodesWidth * nrNodesHeight * nrNodesDepth];
      _createArgs = new CreateCellArgs[nrNodesWidth, nrNodesHeight, nrNodesDepth];
      var key = 0;
      for (int x = 0; x < nrNodesWidth; x++)
      {
        for (int y = 0; y < nrNodesHeight; y++)
        {
          for (int z = 0; z < nrNodesDepth; z++)
          {
            gridIndices[key] = new GridIndex(x, y, z);
            key++;
          }
        }
      }
      // Each iteration writes a distinct array slot, and all cells share the same obstacle list
      // and options.
      Parallel.ForEach(gridIndices, gindex =>
      {
          _createArgs[gindex.X, gindex.Y, gindex.Z] = CreateCellCreateArgs(space, options, grid, gindex, offsettedObstacles);
      });
    } 

    private CreateCellArgs CreateCellCreateArgs(AutoRouterSpace space, McRoutingOptions options, SpaceGrid spaceGrid, IGridIndex gridPosition, List<Obstacle> obstacles)
    {
      // For example, PipeSize 100 and ObstacleOffset 20 give 70.
      var pipeSafetyDistance = options.PipeSize / 2 + options.ObstacleOffset;
      return new CreateCellArgs(spaceGrid, space, obstacles, options, gridPosition, pipeSafetyDistance)
      {
        Room = options.CurrentRoom
      };
    }

    private SpaceGridNode CreateCellNode(CreateCellArgs args)
    {
        
      var pos = args.Grid.GetNodeAbsolutePos(new GridIndex(args.X, args.Y, args.Z));
      var pt2 = new Point2D(pos.X, pos.Y);
      // The area and hole tests use only the X/Y projection of the node position, and the height
      // test uses only Z. A cell is created only when all three pass.
      if (_areaChecker.PointIsInsideArea(args.Space.SearchArea, pt2) && 
          _areaChecker.PointIsInsideHeightRange(pos.Z, args.Space.MinHeight, args.Space.MaxHeight) && 
          !_holeChecker.PtIsInsideHoles(args.Space.Holes, pt2))
      {
        return _gridCellMaker.CreateCell(args);
      }
      return null;
    }

    private bool IsNodeInCache(IGridIndex index)
    {
        lock(_nodeCacheLock)
      return _nodeCache.ContainsKey(index);
    }

    private void AddNodeToCache(IGridIndex index, SpaceGridNode n, bool checkIfExists = false)
    {
        lock (_nodeCacheLock)
        {
            // By default an existing entry is overwritten; with checkIfExists set to true it is
            // kept.
            if (!checkIfExists || !_nodeCache.ContainsKey(index))
        _nodeCache[index] = n;
        }
    }

    private void AddNodesToCache(Dictionary<IGridIndex, SpaceGridNode> nodes, bool checkIfExists = false)
    {
        lock (_nodeCacheLock)
        {
        foreach (var kvp in nodes)
        {
            if(!checkIfExists || !_nodeCache.ContainsKey(kvp.Key))
          _nodeCache[kvp.Key] = kvp.Value;
        }
      }
    }

    private void RemoveNodeFromCache(IGridIndex index)
    {
        lock(_nodeCacheLock)
      _nodeCache.Remove(index);
    }
    private void RemoveNodesFromCache(List<IGridIndex> indexes)
    {
        lock (_nodeCacheLock)
        {
        indexes.ForEach(index=>_nodeCache.Remove(index));
      }
    }

    private CreateCellArgs GetCreateArgs(IGridIndex index) => _createArgs[index.X, index.Y, index.Z];
  }
}
