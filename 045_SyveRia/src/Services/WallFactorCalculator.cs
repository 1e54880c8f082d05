/*
 * Computes cost factors that make routing near walls cheaper. CalculateRoomFactor scales linearly
 * with the distance from a point to the room outline. The obstacle variants find obstacles in a
 * near-field square around a cell's midpoint, then those overlapping the cell itself, using the
 * combined checker. From wall obstacles among them they derive a factor, either from how much of
 * the cell a wall covers or from the distance to the nearest wall, curved by discountPower. When
 * preferWalls is false, every obstacle variant returns preferWallsFactor unchanged.
 */
using SyveRia.Exceptions;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Models.Geometry;
using SyveRia.Services.Checkers.Obstacle;
using System;
using System.Collections.Generic;
using MathNet.Spatial.Euclidean;
using SyveRia.Models;
using SyveRia.Utils.MathNet;
using System.Linq;
using static SyveRia.Models.McRoutingOptions;

namespace SyveRia.Services
{
    /// <inheritdoc />
    public class WallFactorCalculator : IWallFactorCalculator
    {
        #region Properties

        /// <summary>
        /// The power used when discounting the effect of walls for other cells than the 
        /// cell matched with the wall itself
        /// </summary>
        private static double discountPower = 1.2;

        #endregion

        #region Methods

        /// <inheritdoc />
        public double CalculateRoomFactor(AutoRouterRoom room, Point2D point, bool preferWalls, double preferWallsFactor, double wallDiscountAreaDepth, double minPercentage, NearWallChecker? wallChecker)
        {
            // A null room throws ArgumentNullException with no parameter name.
            if (room == null)
                throw new ArgumentNullException();

            // minPercentage must lie in 1..100 and the depth must be positive; the division by
            // wallDiscountAreaDepth below relies on this.
            if (minPercentage < 1 || minPercentage > 100 || wallDiscountAreaDepth <= 0)
                throw new ArgumentOutOfRangeException();

            // Distance is measured to the nearest point on the room outline polyline.
            var roomArea = room.Area.ToPolyLine2D();
            var closestPoint = roomArea.ClosestPointTo(point);
            var distanceToClosestPt = closestPoint.DistanceTo(point);

            // Within the depth, and when the checker passes or is null, the factor rises linearly
            // from minPercentage% at the wall to 100% at the depth, then is multiplied by
            // preferWallsFactor. For example, min 20, depth 1 and distance 0.5 give 0.6, times a
            // factor of 2 gives 1.2. Otherwise the result is preferWallsFactor.
            return ((preferWalls && distanceToClosestPt <= wallDiscountAreaDepth && (wallChecker?.Invoke(point) ?? true)
                ? (minPercentage + (100 - minPercentage) * distanceToClosestPt / wallDiscountAreaDepth) / 100
                : 1) * preferWallsFactor);
        }

        /// <inheritdoc />
        public double CalculateObstacleFactor(SpaceGrid space, IGridIndex index, double cellLoZ, double cellHiZ, double distanceToWall, bool preferWalls, double preferWallsFactor, double wallDiscountAreaDepth, double minPercentage, NearWallChecker wallChecker, ObstacleCombinedPointAndPolygonChecker combinedChecker, List<Models.Obstacle> allObstacles, out List<Models.Obstacle>? matchingObstacles)
        {
            // distanceToWall and wallChecker are passed through unchanged; the coverage-based
            // variant does the work.
            return CalculateObstacleFactorAndDiscountBasedOnCoverage(space, index, cellLoZ, cellHiZ, distanceToWall, preferWalls, preferWallsFactor, wallDiscountAreaDepth, minPercentage, wallChecker, combinedChecker, allObstacles, out matchingObstacles);
        }

        /// <inheritdoc />
        public double CalculateObstacleFactorClosestWall(SpaceGrid space, GridIndex index, double cellLoZ, double cellHiZ, double distanceToWall, bool preferWalls, double preferWallsFactor, double wallDiscountAreaDepth, double minPercentage, NearWallChecker wallChecker, ObstacleCombinedPointAndPolygonChecker combinedChecker, List<Models.Obstacle> allObstacles, out List<Models.Obstacle> matchingObstacles)
        {
            var obstacleFactor = preferWallsFactor;
            matchingObstacles = null;

            if (!preferWalls)
                return obstacleFactor;

            var absolutePos = space.GetNodeAbsolutePos(index);
            var cellMidPoint = new Point2D(absolutePos.X, absolutePos.Y);

            // A square of wallDiscountAreaDepth around the midpoint limits the candidates. The
            // cell-sized check below only searches these near-field obstacles.
            var polygon2D =  space.GetNodeNearFieldPolygon2D(cellMidPoint, wallDiscountAreaDepth);
            var nearFieldObstacles = combinedChecker.GetMatchingObstacles(polygon2D, cellMidPoint, cellLoZ, cellHiZ, allObstacles);

            polygon2D = space.GetNodePolygon2D(cellMidPoint);
            matchingObstacles = combinedChecker.GetMatchingObstacles(polygon2D, cellMidPoint, cellLoZ, cellHiZ, nearFieldObstacles);

            // A wall inside the cell itself gets no discount.
            if (matchingObstacles.Exists(mo =>mo.Type.IsWall()))
                return obstacleFactor;

            var walls = nearFieldObstacles
                .Where(nfo => nfo.Type.IsWall());

            if(walls.Any())
            {
                // Starts at the corner distance of the near-field square, so only walls closer
                // than that can be chosen.
                var closestDist = Math.Sqrt(2)*wallDiscountAreaDepth;     
                foreach(var wall in walls)
                {
                    Point2D? closestPoint;
                    var polygon = wall.Polygon2D;
                    var dist = GeometryHelpers.GetDistance(cellMidPoint, polygon, out closestPoint);
                    // Walls without a computed closest point are skipped.
                    if(closestPoint != null && dist < closestDist)
                    {
                        // A cell touching a wall returns the undiscounted factor.
                        if (dist == 0)
                            return obstacleFactor;

                        closestDist = dist;
                    }
                }

                if(closestDist < wallDiscountAreaDepth)
                {                    
                    // Factor between minPercentage and 100%
                    minPercentage /= 100;
                    var factorInRange = closestDist / wallDiscountAreaDepth;
                    factorInRange = Math.Pow(factorInRange, discountPower);
                    // Min 20, depth 2 and distance 1 give 0.5^1.2 ≈ 0.435, so the factor is 0.2 +
                    // 0.8·0.435 ≈ 0.548.
                    obstacleFactor = minPercentage + (1 - minPercentage) * factorInRange;
                }
            }

            return obstacleFactor;
        }

        /// <inheritdoc />
        public double CalculateObstacleFactorAndDiscountBasedOnCoverage(SpaceGrid space, IGridIndex index, double cellLoZ, double cellHiZ, double distanceToWall, bool preferWalls, double preferWallsFactor, double wallDiscountAreaDepth, double minPercentage, NearWallChecker wallChecker, ObstacleCombinedPointAndPolygonChecker combinedChecker, List<Obstacle> allObstacles, out List<Obstacle>? matchingObstacles)
        {
            // Unlike the room method, the fraction is computed up front and no range check is
            // made.
            minPercentage /= 100;
            var obstacleFactor = preferWallsFactor;
            matchingObstacles = null;

            if (!preferWalls)
            {
                return obstacleFactor;
            }

            var GridLength = space.GridLength;            
            bool usingDepth = false;

            // The wall distance is raised to at least half a cell plus MinSpacing plus 0.02.
            // GridLength 1 and MinSpacing 0.2 give 0.72.
            var expand = GridLength / 2 + 0.01;
            expand += space.MinSpacing + 0.01;

            if (distanceToWall < expand)
                distanceToWall = expand;

            // The depth is at least one cell; usingDepth records that it was raised, which later
            // disables the outermost discount band.
            if (wallDiscountAreaDepth < GridLength)
            {
                usingDepth = true;
                wallDiscountAreaDepth = GridLength;
            }

            var absolutePos = space.GetNodeAbsolutePos(index);
            var cellMidPoint = new Point2D(absolutePos.X, absolutePos.Y);

            // The near-field square has side GridLength + 2·(distanceToWall + depth), covering
            // every band used below.
            var polygon2D = space.GetNodePolygon2D(cellMidPoint, GridLength + 2*(distanceToWall + wallDiscountAreaDepth));
            var nearFieldObstacles = combinedChecker.GetMatchingObstacles(polygon2D, cellMidPoint, cellLoZ, cellHiZ, allObstacles);

            var cellPolygon = space.GetNodePolygon2D(cellMidPoint);
            matchingObstacles = combinedChecker.GetMatchingObstacles(cellPolygon, cellMidPoint, cellLoZ, cellHiZ, nearFieldObstacles);
            var walls = matchingObstacles
               .Where(nfo => nfo.Type.IsWall());

            if (walls.Any())
            {
                // Each wall overlapping the cell is scored by coverage times DifficultyLevel, and
                // the first one with the highest product is taken.
                var wallCoverages = walls.ToList().ConvertAll(wall => (GeometryHelpers.GetCoverage(cellPolygon, wall.Polygon2D), wall.DifficultyLevel));
                var coverage = wallCoverages.First(candidate => candidate.Item2 * candidate.Item1 == wallCoverages.Max(c => c.Item1 * c.Item2));
                // A wall inside the cell raises the factor, and this early return bypasses the cap
                // at the end, so the result can exceed preferWallsFactor.
                obstacleFactor += coverage.Item1 * coverage.Item2;
                return obstacleFactor;
            }

            walls = nearFieldObstacles
               .Where(nfo => nfo.Type.IsWall());

            if (walls.Any())
            {
                Obstacle closestWall = null;
                var bestAdjustFactor = 1d;
                // The starting distance is the corner distance of the near-field square.
                var closestDist = Math.Sqrt(2) * (GridLength / 2 + distanceToWall + wallDiscountAreaDepth);
                var maxDiscountDist = distanceToWall + wallDiscountAreaDepth + 0.01;
                
                foreach (var wall in walls)
                {
                    Point2D? closestPoint;
                    LineSegment2D? closestEdge;

                    var wallPolygon2D = wall.Polygon2D;
                    // The closest edge is also returned so the angle correction can be applied.
                    var dist = GeometryHelpers.GetDistance(cellMidPoint, wallPolygon2D, out closestPoint, out closestEdge);
                    if (closestPoint != null && closestEdge != null)
                    {
                        // Adjust distance depending on the side of the triangle the wall belongs to
                        dist /= CalculateAngleFactor(closestPoint.Value, cellMidPoint, closestEdge.Value);
                    }

                    // A higher NearCellPreferWeight lowers this weight, so such walls win the
                    // weighted distance comparison. Min 0.2, factor 1 and weight 0.5 give 0.2 +
                    // 1.2·0.5 = 0.8.
                    var adjustFactor = minPercentage / preferWallsFactor + (1 + minPercentage / preferWallsFactor) * (1 - wall.NearCellPreferWeight);
                    // A candidate must be within distanceToWall + depth + 0.01 and beat the
                    // current best weighted distance.
                    if (closestPoint != null && dist < maxDiscountDist && dist * adjustFactor < closestDist * bestAdjustFactor)
                    {
                        // Zero distance returns preferWallsFactor.
                        if (dist == 0)
                            return obstacleFactor;

                        closestDist = dist;
                        closestWall = wall;
                        bestAdjustFactor = minPercentage / preferWallsFactor + (1 + minPercentage / preferWallsFactor) * (1-wall.NearCellPreferWeight); ;
                    }
                }

                // Set the weight of the wall's effect for the closest cell. The rest will be discounted based on distance
                var extraDiv = 1 - (closestWall?.NearCellPreferWeight ?? 0d);
                // With factor 1, min 0.2 and weight 0.5, the additional factor is 0.8, this wall
                // gets 0.32 and 0.32 is discountable. With no wall chosen, the whole additional
                // amount goes to this wall and nothing is discountable.
                var totalAdditionalFactor = preferWallsFactor - minPercentage;
                var totalAdditionalToApply = totalAdditionalFactor / preferWallsFactor;
                var totalFromDiscountedWalls = totalAdditionalToApply * extraDiv;
                var totalForThisWall = totalFromDiscountedWalls * totalAdditionalFactor;
                var discoutableAmount = (totalAdditionalToApply - totalFromDiscountedWalls) * totalAdditionalFactor;

                // Discount...
                if (closestDist <= distanceToWall)
                {
                    // Inside distanceToWall, the discount shrinks with distance. distanceToWall
                    // 0.72 and distance 0.36 give 0.5^1.2·0.32 ≈ 0.139, for a factor of about 0.2
                    // + 0.32 + 0.139 = 0.659.
                    var discount = Math.Pow((1 - closestDist / distanceToWall), discountPower) * discoutableAmount;
                    obstacleFactor = minPercentage + totalForThisWall + discount;

                }
                else if (closestDist <= distanceToWall + GridLength)
                {
                    // The band one cell beyond distanceToWall gets the lowest flat value.
                    obstacleFactor = minPercentage + totalForThisWall;
                }
                else if (!usingDepth)
                {
                    // Further out, the discount grows with distance past that band. Beyond the
                    // depth the factor stays preferWallsFactor. This band is skipped when the
                    // depth was raised to GridLength.
                    closestDist -= distanceToWall + GridLength;
                    if (closestDist < wallDiscountAreaDepth)
                    {
                        var discount = Math.Pow(closestDist / wallDiscountAreaDepth, discountPower) * discoutableAmount;
                        obstacleFactor = minPercentage + totalForThisWall + discount;
                    }
                }
            }

            // The cap is reached only by the near-field path and when no wall was found.
            if (obstacleFactor > preferWallsFactor)
                obstacleFactor = preferWallsFactor;

            return obstacleFactor;
        }

        /// <summary>
        /// The angle between the closest edge and the vector to the closest point is folded into
        /// 0..45 degrees, and the result is 1/cos of it plus 0.001. A perpendicular offset or a
        /// vector shorter than 0.001 gives 1. An angle of 135 folds to 45 and gives about 1.415,
        /// shrinking the distance for diagonal offsets.
        /// </summary>
        private double CalculateAngleFactor(Point2D closestPoint, Point2D cellMidPoint, LineSegment2D closestEdge)
        
        {
            float angleFactor = 1;
            var vector = closestPoint - cellMidPoint;

            if(vector.Length > 0.001)
            {
                var angle = closestEdge.Direction.AngleTo(vector).Degrees;

                while (angle > 90)
                    angle -= 90;
                while (angle < 0)
                    angle += 90;

                if(angle > 45)
                    angle = 90 - angle;

                if (angle > 0)
                {
                    angle = Math.PI * (angle / 180);
                    angleFactor = (float)(1 / Math.Cos(angle)) + 0.001f;
                }
            }

            return angleFactor;
        }

        /// <summary>
        /// The older variant multiplies preferWallsFactor by the largest share of the near-field
        /// square covered by any wall. The cell itself is not checked separately, and distance is
        /// not used.
        /// </summary>
        [Obsolete]
        /// <inheritdoc />
        public double CalculateObstacleFactorBasedOnCoverage(SpaceGrid space, GridIndex index, double cellLoZ, double cellHiZ, double distanceToWall, bool preferWalls, double preferWallsFactor, double wallDiscountAreaDepth, double minPercentage, NearWallChecker wallChecker, ObstacleCombinedPointAndPolygonChecker combinedChecker, List<Models.Obstacle> allObstacles, out List<Models.Obstacle>? matchingObstacles)
        {
            var obstacleFactor = preferWallsFactor;
            matchingObstacles = null;

            if (!preferWalls)
                return obstacleFactor;

            var absolutePos = space.GetNodeAbsolutePos(index);
            var cellMidPoint = new Point2D(absolutePos.X, absolutePos.Y);

            var polygon2D = space.GetNodePolygon2D(cellMidPoint, wallDiscountAreaDepth);
            matchingObstacles = combinedChecker.GetMatchingObstacles(polygon2D, cellMidPoint, cellLoZ, cellHiZ, allObstacles);

            var walls = matchingObstacles
               .Where(nfo => nfo.Type.IsWall());

            if (walls.Any())
            {
                var maxCoverage = walls.ToList().ConvertAll(wall => GeometryHelpers.GetCoverage(polygon2D, wall.Polygon2D)).Max();
                obstacleFactor *= maxCoverage;
            }

            return obstacleFactor;
        }

        /// <summary>
        /// Builds a new Polygon2D from the obstacle's 2D vertices, keeping their order.
        /// </summary>
        private Polygon2D GetPolygon2D(Obstacle obstacle)
        {
            var verts = new List<Point2D>();
            foreach (var vert in obstacle.Polygon2D.Vertices)
            {
                verts.Add(vert);
            }

            return new Polygon2D(verts);
        }

        #endregion
    }
}
