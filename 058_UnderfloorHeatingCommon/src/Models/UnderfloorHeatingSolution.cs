using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Grid;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Route;
using UnderfloorHeating.Common.Extensions;

namespace UnderfloorHeating.Common.Models
{
    /// <summary>
    /// One routed heating loop of a room: its path (as points or as grid cells), the parameter
    /// sets that produced it, its cost factors and, once ranked, its pricing.
    /// </summary>
    public class UnderfloorHeatingSolution
    {
        private readonly IPolyline2DOffsetter _polyline2DOffsetter;

        public UnderfloorHeatingSolution(IPolyline2DOffsetter polyline2DOffsetter)
        {
            _polyline2DOffsetter = polyline2DOffsetter;
        }

        /// <summary>
        /// The names of the parameter sets that produced this path.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The middle line of the loop, in room coordinates.
        /// </summary>
        public List<Point2D> ReferencePath { get; set; }

        /// <summary>
        /// The loop as area-grid cells (experimental router).
        /// </summary>
        public List<GridCell> GridPath { get; set; }

        public bool UseExperimentalVersion { get; set; }

        public ScoringTargets CostFactors { get; set; }

        public double CoveredAreaM2 { get; set; }

        public RoutingParameters RoutingParameters { get; set; }

        public int TurnCount { get; set; }

        public TravelingSalesManGrid2D Grid { get; set; }

        public bool RequiresReturnRoute { get; set; }

        public BranchAndBoundRoutePriceResult PricingResult { get; set; }

        /// <summary>
        /// Index of the reference-path point where half of the path length is reached (the turn
        /// of the loop); 0 without a path.
        /// </summary>
        public int MiddleIndex
        {
            get
            {
                if (ReferencePath == null || ReferencePath.Count < 2) return 0;
                var half = RouteUtils.GetLength(ReferencePath) / 2;
                double walked = 0;
                for (int i = 1; i < ReferencePath.Count; i++)
                {
                    walked += ReferencePath[i - 1].DistanceTo(ReferencePath[i]);
                    if (walked >= half) return i;
                }
                return ReferencePath.Count - 1;
            }
        }

        /// <summary>
        /// A priced solution with a path.
        /// </summary>
        public bool IsOk => PricingResult != null && (ReferencePath?.Any() == true || GridPath?.Any() == true);

        /// <summary>
        /// Uncovered floor in percent (0..100), from the pricing or else from the cost factors.
        /// </summary>
        public double UncoveredAreaPercentage => ((PricingResult?.ScoringTargets ?? CostFactors)?.UncoveredAreaPercentage ?? 1) * 100;

        /// <summary>
        /// The pipe points. With the return on the left or right, the supply runs a quarter pipe
        /// distance to one side of the middle line and the return comes back a quarter pipe
        /// distance to the other side; otherwise the middle line is the supply alone.
        /// </summary>
        public List<SolutionPoint> GetSolutionPoints(ReturnRoutePosition returnRoutePosition, double pipeDistance)
        {
            var middle = ReferencePath?.Any() == true ? ReferencePath
                : GridPath?.Any() == true ? GridPath.ToPoint2Ds()
                : new List<Point2D>();

            var onLeft = returnRoutePosition == ReturnRoutePosition.OnLeft;
            if (middle.Count < 2 || _polyline2DOffsetter == null ||
                !(onLeft || returnRoutePosition == ReturnRoutePosition.OnRight))
            {
                return middle.Select(p => new SolutionPoint { Point2D = p, IsSupply = true }).ToList();
            }

            // The offsetter moves to the left for a positive offset; grid paths are offset by a
            // share of each cell's size.
            var side = onLeft ? 1 : -1;
            List<Point2D> supply, ret;
            if (ReferencePath?.Any() == true)
            {
                supply = _polyline2DOffsetter.OffsetPolyline2D(middle, -side * pipeDistance / 4.0);
                ret = _polyline2DOffsetter.OffsetPolyline2D(middle, side * pipeDistance / 4.0);
            }
            else
            {
                supply = _polyline2DOffsetter.OffsetPolyline2D(GridPath, -side * 0.25);
                ret = _polyline2DOffsetter.OffsetPolyline2D(GridPath, side * 0.25);
            }

            ret.Reverse();
            return supply.Select(p => new SolutionPoint { Point2D = p, IsSupply = true })
                .Concat(ret.Select(p => new SolutionPoint { Point2D = p, IsSupply = false }))
                .ToList();
        }
    }
}
