/*
 * Struct that bundles turn counts, three ratios and the points of single turns. Copies of it share
 * the same SingleTurnPoints list.
 */
using System.Collections.Generic;
using SyveRia.Models;
using MathNet.Spatial.Euclidean;

namespace UnderfloorHeating.BL.Models
{
    public struct RouteTurnPercentageInfo
    {
        public TurnCountInfo TurnInfo { get; set; }

        public double BendCellRatio { get; set; }

        public double SingleTurnCellRatio { get; set; }

        public double UTurnRatio { get; set; }

        public List<Point2D> SingleTurnPoints { get; set; }
    }
}
