/*
 * Creates a grid provider that builds a routing grid lazily on the first GetGrid call and reuses
 * it afterwards. Later calls do not rebuild the grid; they re-aim the cached grid at whatever
 * start and target SetPoints last stored. The space, options and builder are fixed at
 * construction, so the grid always belongs to the same space, and the custom cost function is
 * applied only once, when the grid is built.
 */
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using System.Linq;

namespace SyveRia.Services
{
    public class SpaceRoutingGridProviderFactory
    {
        public static ModifiableSpaceRoutingGridProvider CreateModifiableGridProvider(AutoRouterSpace space, Point3<double> start, IRoutingTarget target,
            McRoutingOptions options, IGridBuilder gridBuilder)
        {
            return new ModifiableSpaceRoutingGridProvider(space, start, target, options, gridBuilder);
        }

        public class ModifiableSpaceRoutingGridProvider : ISpaceRoutingGridProvider
        {
            private AutoRouterSpace _space;
            private Point3<double> _startPoint;
            private IRoutingTarget _target;
            private McRoutingOptions _options;
            private readonly IGridBuilder _gridBuilder;

            /// <summary>
            /// Stays null until the first GetGrid call and is then kept for the provider's
            /// lifetime.
            /// </summary>
            private SpaceRoutingGrid _grid;

            public ModifiableSpaceRoutingGridProvider(AutoRouterSpace space, Point3<double> start, IRoutingTarget target, McRoutingOptions opts,
                IGridBuilder gridBuilder)
            {
                _space = space;
                _startPoint = start;
                _target = target;
                _options = opts;
                _gridBuilder = gridBuilder;
            }

            public SpaceRoutingGrid GetGrid()
            {
                if (_grid == null)
                {
                    _grid = _gridBuilder.CreateSpaceGrid(_space, _startPoint, _target, _options);
                    // The cost modifier runs only on this first build, so its changes persist
                    // through every later re-targeting.
                    if (_options.CustomCostModifyFunction != null)
                    {
                        _grid.Grid = _options.CustomCostModifyFunction(_grid.Grid);
                    }
                }
                else
                {
                    // The absolute start point is mapped to a grid position, and then to the node
                    // stored at that position.
                    var startPos = _grid.Grid.GetNodeAtAbsolutePosition(_startPoint);
                    var startNode = _grid.Grid.GetNodeAtPos(startPos);
                    _grid.StartNode = startNode;
                    _grid.StartPtGridPosition = startPos;

                    var targetPos = _grid.Grid.GetNodeAtAbsolutePosition(_target.LocationPoint.Point.ToPoint3());
                    // End positions come from every point in the target's near-field set, computed
                    // with the space's grid length.
                    var endPositions = _target.GetNearFieldPointSet(_space.GridLength, null).GetAllPoints().Select(pos => _grid.Grid.GetNodeAtAbsolutePosition(pos.Point.ToPoint3()))
                        .ToList();
                    _grid.EndPtGridPositions = endPositions;
                    // For an unreachable target, no single target position is set, so only the end
                    // positions remain.
                    _grid.TargetPtGridPosition = _target.IsReachable ? targetPos : null;
                }

                return _grid;
            }

            /// <summary>
            /// Only stores the new points. They take effect on the next GetGrid call, either in the
            /// first build or in the re-targeting branch.
            /// </summary>
            public void SetPoints(Point3<double> start, IRoutingTarget target)
            {
                _startPoint = start;
                _target = target;
            }
        }
    }
}
