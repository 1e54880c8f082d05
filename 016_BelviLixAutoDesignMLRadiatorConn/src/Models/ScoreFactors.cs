/*
 * Holds the weights for each penalty term of the score, with defaults. The computed total divides
 * the weighted sum, so any weight that is changed or added also changes the scale of the
 * normalisation.
 */
using System.Linq;
using System.Reflection;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Models
{
    public class ScoreFactors
    {
        #region Static properties
        public double LengthScoreFactor { get; set; } = 1.0;
        public double BranchLengthScoreFactor { get; set; } = 1.0;
        public double OrderDiffScoreFactor { get; set; } = 2.0;
        public double BendsInToatalScoreFactor { get; set; } = 2.0;
        public double BendsInMainScoreFactor { get; set; } = 2.0;
        public double ZigZagInRouteScoreFactor { get; set; } = 10.0;
        public double WallPenetrationScoreFactor { get; set; } = 5.0;
        public double InsideWallScoreFactor { get; set; } = 5.0;
        public double ObstacleCollisionScoreFactor { get; set; } = 10.0;
        public double InsideObstacleScoreFactor { get; set; } = 20.0;
        public double FarFromWallScoreFactor { get; set; } = 2.0;
        #endregion

        #region Dynamic properties
        /// <summary>
        /// Defaults to 0.0, so route crossings add nothing to the score or to the weight total
        /// unless this is set.
        /// </summary>
        public double RouteCrossingScoreFactor { get; set; }

        public double RouteCrossingInMainScoreFactor { get; set; } = 20.0;
        #endregion

        #region Computed properties
        /// <summary>
        /// Uses reflection to sum every public instance double property whose name ends in
        /// "ScoreFactor", so a new weight named that way joins the total on its own. This property
        /// ends in "ScoreFactors" and is not counted. With the defaults the total is 80.
        /// </summary>
        public double SumOfAllScoreFactors => typeof(ScoreFactors)
            .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)
            .Where(property => property.Name.EndsWith("ScoreFactor") && property.PropertyType == typeof(double))
            .Sum(property => (double)property.GetValue(this));
        #endregion
    }
}
