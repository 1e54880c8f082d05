/*
 * Result holders for the main routing and ordering steps. They are a route between two routing
 * targets as pipework parts, a list of main supply and return route pairs with their point orders,
 * an ordering result with a target path, detailed grid paths and an optional cost, and
 * neighbour-point results that carry a path cost and a crossing flag.
 */
using System.Collections.Generic;

namespace RadiatorConnections.BL.Models.Internal.Results
{
    public class DetailedRouteResult
    {
        public List<SyveRia.Interfaces.IPipeworkPart> RouteParts { get; set; }
        public SyveRia.Interfaces.IRoutingTarget Start { get; set; }

        public SyveRia.Interfaces.IRoutingTarget End { get; set; }
    }

    public class MainRadiatorRouteFinderResults
    {
        public MainRadiatorRouteFinderResults()
        {
            // Starts with an empty list, so callers can add results without a null check.
            this.Results = new List<MainRadiatorRouteFinderResult>();
        }
        public List<MainRadiatorRouteFinderResult> Results { get; set; }
    }

    public class RadiatorOrderingResult
    {
        public List<SyveRia.Interfaces.IRoutingTarget> Path { get; set; }
        /// <summary>
        /// Returns an instance with every property null, Cost included.
        /// </summary>
        public static RadiatorOrderingResult NoResult() => new RadiatorOrderingResult();

        /// <summary>
        /// Same shape as PathDetailNode.DetailedPathSegments; DetailedPath there is these segments
        /// joined in order.
        /// </summary>
        public List<List<SyveRia.Models.Geometry.Int2>> DetailedPathSegments { get; set; }

        public double? Cost { get; set; }

        public List<SyveRia.Models.Geometry.Int2> DetailedPath { get; set; }
    }

    public class MainRadiatorRouteFinderResult
    {
        public List<SyveRia.Interfaces.IPipeworkPart> MainReturnRoute { get; set; }
        public List<MathNet.Spatial.Euclidean.Point3D> MainReturnOrder { get; set; }

        public List<SyveRia.Interfaces.IPipeworkPart> MainSupplyRoute { get; set; }
        public List<MathNet.Spatial.Euclidean.Point3D> MainSupplyOrder { get; set; }
    }

    [System.Diagnostics.DebuggerDisplay("NeightborPoint={NeighborPoint}, Path2D.Count={Path2D.Count}, PathCost={PathCost}, CrossesExistingPath={CrossesExistingPath}")]
    public class NeighborPointResult
    {
        public SyveRia.Models.Geometry.Int2 NeighborPoint { get; set; }
        public List<SyveRia.Interfaces.IPipeworkPart> PathParts { get; set; }
        public double PathCost { get; set; }
        public bool CrossesExistingPath { get; set; }
    }

    public class NeighborPointsResult
    {
        public List<NeighborPointResult> OrderedResults { get; set; }
    }

}
