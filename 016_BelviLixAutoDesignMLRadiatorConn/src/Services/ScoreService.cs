/*
 * Turns routing solutions into scores between 0 and 1. For each solution, the route-information
 * service extracts a RouteInfo, GetScore combines its measures with the ScoreFactors weights and
 * obstacle costs from the default-values provider, and the result is also written into the
 * solution's metadata. The parameterless constructor leaves the provider and the route service
 * null, so both must be set before scoring.
 */
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Interfaces.Services;
using BelviLix.AutoDesign.ML.RadiatorConnections.Score.Models;
using BelviLix.AutoDesign.Models;
using BelviLix.AutoDesign.Models.Data.Result;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Result;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.ML.RadiatorConnections.Score.Services
{
    public class ScoreService : IScoreService
    {
        #region Constants
        private const double MinScore = 0.0;
        private const double MaxScore = 1.0;
        #endregion

        #region Constructors
        public ScoreService() : this(new ScoreFactors(), null, null)
        {
        }

        public ScoreService(ScoreFactors factors, IDefaultValuesProvider defaultValues,
            IRouteInformationService routeInfoService)
        {
            this.Factors = factors;
            this.DefaultValues = defaultValues;
            this.RouteInfoService = routeInfoService;
        }
        #endregion

        #region Properties
        public ScoreFactors Factors { get; set; }
        public IDefaultValuesProvider DefaultValues { get; set; }
        public IRouteInformationService RouteInfoService { get; set; }

        private Dictionary<ObstacleType, double> ObstacleCosts => this.DefaultValues.RadiatorConnections.ObstacleCosts;
        private Dictionary<ObstacleType, double> NearObstacleDiscount => this.DefaultValues.RadiatorConnections.NearObstacleDiscount;
        #endregion

        #region Public methods
        /// <summary>
        /// Returns the scores in the same order as result.Solutions, one entry per solution.
        /// </summary>
        public double[] Score(IMADResult result, IMADParameter madParam)
        {
            var scores = new List<double>();
            foreach (var item in result.Solutions)
            {
                scores.Add(Score(item as RoutingSolution, madParam as MADParameter));
            }

            return scores.ToArray();
        }

        public double Score(RoutingSolution solution, MADParameter madParam)
        {
            var routeInfo = RouteInfoService.ExtractInfo(solution, madParam);

            var score = GetScore(routeInfo);
            solution.MetaData = solution.MetaData ?? new RoutingSolutionMetaData();
            // Since GetScore already clamps to 0..1 and MaxScore is 1.0, this stores the score
            // itself, cast to float.
            solution.MetaData.Score = score > MaxScore ? (float)MaxScore : (float)(score / MaxScore);
            return score;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Adds up weighted penalty terms and scales them into 0..1. Each term grows with its
        /// measure, such as bends, zig-zags, wall penetrations or collisions. Dictionary terms
        /// weigh each obstacle type by its cost, so every type present needs an entry in
        /// ObstacleCosts or NearObstacleDiscount, and those dictionaries must not be null.
        /// </summary>
        private double GetScore(RouteInfo info)
        {
            double score = (
                    (info.LengthToRoomOutlines * Factors.LengthScoreFactor) +
                    (info.BranchPercentage * Factors.BranchLengthScoreFactor) +
                    (info.OrderDiff * Factors.OrderDiffScoreFactor) +
                    (info.BendsPerDistance * Factors.BendsInToatalScoreFactor) +
                    (info.BendsInMainRoutePerDistance * Factors.BendsInMainScoreFactor) +
                    (info.RouteZigZagPercentage * Factors.ZigZagInRouteScoreFactor) +
                    (info.WallPenetrationCountPerDistance.Sum(pair => pair.Value * ObstacleCosts[pair.Key]) *
                     Factors.WallPenetrationScoreFactor) +
                    (info.InsideWallTravelPercentage.Sum(pair => pair.Value * ObstacleCosts[pair.Key]) *
                     Factors.InsideWallScoreFactor) +
                    ((info.PreferWall ? 1.0 : 0.1) * (1.0 - info.NearToWallTravelPercentage.Sum(pair =>
                         pair.Value * NearObstacleDiscount[pair.Key])) *
                     Factors.FarFromWallScoreFactor) +
                    (info.ObstacleCollisionCounts.Sum(pair => pair.Value * ObstacleCosts[pair.Key]) *
                     Factors.ObstacleCollisionScoreFactor) +
                    (info.InsideObstacleTravelPercentage.Sum(pair => 100 * pair.Value * ObstacleCosts[pair.Key]) *
                     Factors.InsideObstacleScoreFactor) +
                    (info.RouteCrossingCount * Factors.RouteCrossingScoreFactor) +
                    (info.RouteCrossingInMainCount * Factors.RouteCrossingInMainScoreFactor)
                );

            // Divides by half the weight total, so with the default total of 80 a raw sum of 20
            // becomes 0.5.
            score /= Factors.SumOfAllScoreFactors * 0.5;

            // A raw sum of 50 becomes 1.25 and is clamped to 1.0; negative results become 0.0.
            score = score > MaxScore ? MaxScore : score < MinScore ? MinScore : score;

            return score;
        }
        #endregion
    }
}
