/*
 * Data holders for ordering radiators before routing. The input set carries radiators, the routing
 * space, an optional fixed order of radiator Guids, cost factors, room-type weights, guide lines,
 * a start point and a grid length. The result holds the ordered radiators. RadiatorOrderingData
 * adds a start direction, a millisecond time limit, and bend and crossing penalty factors.
 */
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using System;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Models.Internal
{
    public class InitialRadiatorOrderServiceParameters
    {

        public List<Guid> FixedRadiatorOrdering { get; set; }
        public List<Radiator> Radiators { get; set; }
        public AutoRouterSpace Space { get; set; }

        public int GridSizeForAStartSearch { get; set; }
        public double ObstacleCostFactor { get; set; }
        public bool PreferWalls { get; set; }
        public double PreferWallsFactor { get; set; }
        public Dictionary<string, int> RoomTypeOrderWeights { get; set; }
        public List<Line3D> GuideLines { get; set; }
        public Point3D StartPoint { get; set; }
        public int GridLength { get; set; }
    }

    public class InitialRadiatorOrderServiceResult
    {
        public List<Radiator> OrderedRadiators { get; set; }
    }


    public class RadiatorOrderingData
    {
        /// <summary>
        /// A ProxyPoint from the routing library, not a MathNet Point3D like the StartPoint of the
        /// input class.
        /// </summary>
        public SyveRia.Models.Geometry.ProxyPoint StartPoint { get; set; }

        /// <summary>
        /// Nullable, so a search can start with no set direction.
        /// </summary>
        public Vector3D? StartDirection { get; set; }

        public AutoRouterSpace Space { get; set; }

        public int MaxTimeMs { get; set; }
        public int GridSizeForAStartSearch { get; set; }
        public double ObstacleCostFactor { get; set; }
        public bool PreferWalls { get; set; }

        public bool SameDirectionSystems { get; set; }
        public double PreferWallsFactor { get; set; }
        public Dictionary<string, int> RoomTypeOrderWeights { get; set; }
        public List<Line3D> GuideLines { get; set; }
        public double BendFactor { get; set; }
        public double CrossingPenaltyFactor { get; set; }
    }
}
