/*
 * Holds one scored route candidate: the measured scoring targets, the weighting coefficients,
 * whether the route is return-routable, the counted turn points, the uncovered cell rectangles and
 * the zig-zag pattern indices. The constructor stores all inputs and then computes Score once from
 * them. Score is a stored value, so changing ScoringTargets or Scoring afterwards leaves it stale
 * until CalculateScore is called and its result assigned again. FormulaDescription renders the
 * same weighted sum as readable text.
 */
using MathNet.Numerics.LinearAlgebra.Single.Solvers;
using MathNet.Spatial.Euclidean;
using System.Collections.Generic;

namespace UnderfloorHeating.Common.Models
{
    public class BranchAndBoundRoutePriceResult
    {
        public List<(int x, int y)> ZigZagPatternIndices { get; private set; } = new List<(int x, int y)>();

        public List<Polygon2D> BalancedUncoveredCellRectangles { get; set; } = new List<Polygon2D>();
        public List<Point2D> CountedTurnPoints { get; set; } = new List<Point2D>();

  
        /// <summary>
        /// Полный конструктор с учётом очков по паттернам:
        /// realTurnCountPercentage – процент поворотов, 
        /// scoringTargets – все факторы (по шаблонам, по равновесию, …), 
        /// isReturnRoutable – маршрут возвращаемый ли, 
        /// scoring – UnderfloorHeatingResultScoring со всеми коэффициентами
        /// countedTurnPoints – массив точек
        /// balancedUncoveredCellRectangles - массив невошедших в маршрут прямоугольников
        /// </summary>
        public BranchAndBoundRoutePriceResult(double realTurnCountPercentage, 
        ScoringTargets scoringTargets, bool isReturnRoutable, UnderfloorHeatingResultScoring scoring,
        List<Point2D> countedTurnPoints, List<Polygon2D> balancedUncoveredCellRectangles, List<(int x, int y)> zigZagPatternIndices)
        {
            // The zig-zag list is stored as passed, even when null; the two lists below keep their
            // empty defaults when null is passed.
            this.ZigZagPatternIndices = zigZagPatternIndices;
            this.PureTurnPercentage = realTurnCountPercentage;
            this.ScoringTargets = scoringTargets;
            this.IsReturnRoutable = isReturnRoutable;
            this.Scoring = scoring;
            if (countedTurnPoints != null)
            {
                this.CountedTurnPoints = countedTurnPoints;
            }
            if (balancedUncoveredCellRectangles !=null)
            {
                this.BalancedUncoveredCellRectangles = balancedUncoveredCellRectangles;
            }
            // Must stay after Scoring and ScoringTargets are assigned, because CalculateScore
            // reads both.
            this.Score = CalculateScore();
        }

        public ScoringTargets ScoringTargets { get; set; }
        public double PureTurnPercentage { get; set; }
        public bool IsReturnRoutable { get; set; }
        /// <summary>
        /// This is 1 for a return-routable route, otherwise the coefficient from Scoring.
        /// CalculateScore does not read it.
        /// </summary>
        public double ReturnRouteFactor { get { return IsReturnRoutable ? 1 : Scoring.ReturnRouteFactor; } }
        public UnderfloorHeatingResultScoring Scoring { get; set; }
        public double Score { get; set; }
        /// <summary>
        /// Computes FactorMultiplier times the sum of five target-by-factor products. For example,
        /// a multiplier of 1, a turn share of 0.2 with factor 2 and all other targets 0 gives 0.4.
        /// </summary>
        public double CalculateScore()
        {
            return Scoring.FactorMultiplier * (ScoringTargets.TurnCountPercentage * Scoring.TurnCountFactor + ScoringTargets.UncoveredAreaPercentage * Scoring.CoverageFactor
                + ScoringTargets.HeatBalance * Scoring.ExternalWallAreaFactor + ScoringTargets.PatternPenaltyPercentage * Scoring.PatternFactor + ScoringTargets.PatternLayoutPenaltyPercentage * Scoring.PatternLayoutFactor);
        }


        /// <summary>
        /// Shows the targets multiplied by 100, so a stored 0.2 appears as "20.0%". The score
        /// itself uses the raw fraction.
        /// </summary>
        public string FormulaDescription
        {
            get
            {
                return $"{Scoring.FactorMultiplier:N1} * (" +
                       $"{ScoringTargets.TurnCountPercentage * 100:N1}% * {Scoring.TurnCountFactor:N1} + " +
                       $"{ScoringTargets.UncoveredAreaPercentage * 100:N1}% * {Scoring.CoverageFactor:N1} + " +
                       $"{ScoringTargets.HeatBalance * 100:N1}% * {Scoring.ExternalWallAreaFactor:N1} + " +
                       $"{ScoringTargets.PatternPenaltyPercentage * 100:N1}% * {Scoring.PatternFactor:N1} + " +
                       $"{ScoringTargets.PatternLayoutPenaltyPercentage * 100:N1}% * {Scoring.PatternLayoutFactor:N1})";
            }
        }
    }

}
