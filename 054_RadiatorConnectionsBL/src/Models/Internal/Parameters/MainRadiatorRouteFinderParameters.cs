/*
 * Carries the inputs for finding the main supply and return routes: routing space, radiators,
 * start point and height, wall, obstacle and bend cost factors, guide lines, an optional fixed
 * radiator order and two grid lengths.
 */
using RadiatorConnections.BL.Models;
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using System;
using System.Collections.Generic;
using SyveRia.Interfaces;

namespace RadiatorConnections.BL.Models.Internal.Parameters
{
    public class MainRadiatorRouteFinderParameters
    {
        public double MainRouteZMm { get; set; }
        /// <summary>
        /// Defaults to 50, whereas RadiatorConnectionOptions gives its pipe spacing no default.
        /// </summary>
        public double DistanceBetweenPipes { get; set; } = 50;
        public AutoRouterSpace Space { get; set; }
        public List<Radiator> Radiators { get; set; }
        public Point3D StartPoint { get; set; }

        public double ObstacleCostFactor { get; set; }
        public bool PreferWalls { get; set; }
        public double PreferWallsFactor { get; set; }

        /// <summary>
        /// Defaults to true, as RadiatorConnectionOptions.SameDirectionSystems does.
        /// </summary>
        public bool SameDirectionSystems { get; set; } = true;

        public Dictionary<string, int> RoomTypeOrderWeights { get; set; }
        /// <summary>
        /// Holds 3D lines, while RadiatorConnectionOptions.GuideLines holds 2D lines.
        /// </summary>
        public List<Line3D> GuideLines { get; set; }
        public List<Guid> FixedRadiatorOrdering { get; set; }
        public bool AddGuideLinesUnderRadiators { get; set; }
        public bool InvertSystems { get; set; }

        public int RougherGridLength { get; set; }
        public int GridLength { get; set; }

        public double BendFactor { get; set; }

        public bool BiasedHeuristic { get; set; }
    }
}
