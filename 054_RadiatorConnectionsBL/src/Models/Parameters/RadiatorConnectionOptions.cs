/*
 * Caller-facing options for radiator connection routing: start point, preferred height, pipe
 * spacing and size, wall preference, grid lengths, room-type weights, 2D guide lines, bend and
 * obstacle cost factors and an optional fixed radiator order.
 */
using MathNet.Spatial.Euclidean;
using RadiatorConnections.BL.Models;
using System;
using System.Collections.Generic;

namespace RadiatorConnections.BL.Models.Parameters
{
    public class RadiatorConnectionOptions
    {
        public Point3D StartPoint { get; set; }
        public int PreferredHeightMm { get; set; }
        public int DistanceBetweenSupplyAndReturnPipesMm { get; set; }

        public double MainPipeSizeMm { get; set; }
        public bool RouteRadiatorConnections { get; set; }
        public bool PreferWalls { get; set; } = false;
        public double PreferWallsFactor { get; set; } = 1;
        public bool InvertSystems { get; set; } = false;

        /// <summary>
        /// Both grid lengths default to 100.
        /// </summary>
        public int RougherGridLength { get; set; } = 100;
        public int GridLength { get; set; } = 100;

        public bool SameDirectionSystems { get; set; } = true;

        public Dictionary<string, int> RoomTypeOrderWeights { get; set; }

        public List<Line2D> GuideLines { get; set; }
        public bool AddGuideLinesUnderRadiators { get; set; } = false;

        /// <summary>
        /// Defaults to 1.3, while PreferWallsFactor and ObstacleCostFactor default to 1.
        /// </summary>
        public double BendFactor { get; set; } = 1.3;

        public double ObstacleCostFactor { get; set; } = 1;

        public List<Guid> FixedRadiatorOrdering { get; set; }

        public bool BiasedRouteFinding { get; set; } = false;
    }
}
