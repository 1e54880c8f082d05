/*
 * Computes a weighting for a grid point from where it sits relative to paths it should follow.
 * GetReferencePathFactor returns 100 early near the goals for side, up or down following.
 * Otherwise it walks the followed paths, looking for one the point lies on (Center) or beside at
 * the wanted distance (Left, Right, Up, Down, tested through MatchesPosition). The first matched
 * position, or None, is turned into the factor by options.GetFollowFactor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Numerics;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;
using MoreLinq.Extensions;

namespace SyveRia.Services
{

    public class ReferenceFactorCalculator : IReferenceFactorCalculator
    {
        public ReferenceFactorCalculator()
        {
        }

        public double GetReferencePathFactor(McRoutingOptions options, Point3<int> to, double tolerance, IRoomFinder roomFinder,
            double distanceFromGoals = 1000000)
        {
            // Returned unchanged when following is off, PathsToFollow is null or
            // DistanceToFollowedPath is unset.
            double refPathFactor = 100;

            // The goal-proximity shortcut needs an ignore distance and a position that is neither
            // None nor exactly Center; e.g. ignore distance 500 with distanceFromGoals 300 returns
            // 100.
            if (options.IgnoreFollowFactorDistanceFromGoals.HasValue && options.FollowPathPosition != FollowPathPosition.None &&
                options.FollowPathPosition != FollowPathPosition.Center)
            {
                if (distanceFromGoals <= options.IgnoreFollowFactorDistanceFromGoals)
                {
                    return 100;
                }
            }

            var up = new Vector3D(0, 0, 1).Normalize();
            var down = new Vector3D(0, 0, -1).Normalize();

            if (options.FollowPathPosition != FollowPathPosition.None && options.PathsToFollow != null)
            {
                if (options.DistanceToFollowedPath.HasValue)
                {
                    var distanceToFollowedPath = options.DistanceToFollowedPath.Value;

                    //get only routes with more then 1 points (pathway)
                    var pathsWithActualRoute =
                        options.PathsToFollow.Where(path => path.Path.Count > 1);

                    var followPosition = FollowPathPosition.None;

                    foreach (var path in pathsWithActualRoute)
                    {
                        var polyline3D = new PolyLine3D(path.Path);

                        // Nearest point on the whole polyline; its distance decides Center and is
                        // compared with the follow distance for the other positions.
                        var closestPt = polyline3D.ClosestPointTo(to.ToPoint3D());

                        var distance = closestPt.DistanceTo(to.ToPoint3D());

                        // Center needs the point within tolerance of the path and the Center flag
                        // requested; the first such path ends the search.
                        if (Precision.IsSmaller(distance, tolerance, 0) && options.FollowPathPosition.HasFlag(FollowPathPosition.Center))
                        {
                            followPosition = FollowPathPosition.Center;
                            break;
                        }

                        // Side, up and down tests are skipped for a Center-only request and for a
                        // point lying on the path, where no path-to-point direction exists.
                        if (options.FollowPathPosition != FollowPathPosition.Center && !Precision.AlmostEqual(distance, 0))
                        {
                            // MoreLinq's MinBy yields every segment tied for nearest, so First
                            // picks one to give the local pipe direction.
                            var segmentOnPline = path.Path.Pairwise((pt1, pt2) => new LineSegment3D(pt1, pt2))
                                .MinBy(seg => seg.ClosestPointTo(closestPt).DistanceTo(closestPt)).First();

                            var dir = (to.ToPoint3D() - closestPt).Normalize();
                            // The followed pipe counts as vertical when its segment is within 5
                            // degrees of straight up or down.
                            var isVertical = segmentOnPline.Direction.AngleTo(up).Degrees  < 5 ||
                                             segmentOnPline.Direction.AngleTo(down).Degrees < 5; 

                            // Only positions flagged in options are tested, in the order Left,
                            // Right, Up, Down, so the earliest match wins when several fit.
                            var matchExpPosition = new[]
                                {
                                    FollowPathPosition.Left, FollowPathPosition.Right, FollowPathPosition.Up, FollowPathPosition.Down
                                }.Where(pos => options.FollowPathPosition.HasFlag(pos))
                                .Select(position => MatchesPosition(to, roomFinder, distance, distanceToFollowedPath, isVertical, position, closestPt, segmentOnPline, up, dir));

                            var matchedPosition = matchExpPosition.Any(pos => pos.matches)
                                ? matchExpPosition.First(pos => pos.matches).position
                                : FollowPathPosition.None;

                            if (matchedPosition != FollowPathPosition.None)
                            {
                                followPosition = matchedPosition;
                                break;
                            }
                        }
                    }

                    refPathFactor = options.GetFollowFactor(followPosition);
                }
            }

            return refPathFactor;
        }

        /// <summary>
        /// Every position first needs the actual distance within 50 of the wanted distance; e.g.
        /// wanted 200 accepts 180 but not 260.
        /// </summary>
        private (FollowPathPosition position, bool matches) MatchesPosition(Point3<int> to, IRoomFinder roomFinder,
            double distance, double distanceToFollowedPath, bool refPipeIsVertical, FollowPathPosition position, Point3D closestPt,
            LineSegment3D segmentOnPline, UnitVector3D up, UnitVector3D dir)
        {
            var matchesDist = Math.Abs(distance - distanceToFollowedPath) < 50;
            switch (position)
            {
                case FollowPathPosition.Left:
                case FollowPathPosition.Right:
                case FollowPathPosition.Sides:
                {
                    

                    var targetRoom = roomFinder
                        .FindRoomInPt(new Point2D(to.X, to.Y))?.Name;

                    var refPathRoom = roomFinder.FindRoomInPt(new Point2D(closestPt.X, closestPt.Y))?.Name;
                    // Side following holds only within one room: both lookups must find a room and
                    // return the same name.
                    var isInSameRoom = targetRoom != null && refPathRoom != null && targetRoom == refPathRoom;

                    var allowedWallDirections = new List<UnitVector3D>();

                    // A vertical pipe has no left or right, so any of the four horizontal axes is
                    // accepted.
                    if (refPipeIsVertical)
                    {
                        allowedWallDirections = allowedWallDirections.Concat(
                            new[]
                            {
                                new Vector3D(1, 0, 0).Normalize(),
                                new Vector3D(-1, 0, 0).Normalize(),
                                new Vector3D(0, 1, 0).Normalize(),
                                new Vector3D(0, -1, 0).Normalize()
                            }
                        ).ToList();
                    }
                    else
                    {
                        // For a horizontal pipe, Left and Right are the segment direction turned
                        // +90 and -90 degrees about the vertical.
                        if (position.HasFlag(FollowPathPosition.Left))
                        {
                            allowedWallDirections.Add(
                                segmentOnPline.Direction.Rotate(up, Angle.FromDegrees(90)));
                        }

                        if (position.HasFlag(FollowPathPosition.Right))
                        {
                            allowedWallDirections.Add(
                                segmentOnPline.Direction.Rotate(up, Angle.FromDegrees(-90)));
                        }
                    }

                    // The path-to-point direction must lie within 20 degrees of an allowed
                    // direction.
                    var hasCorrectWallDir = allowedWallDirections.Any(expDir => expDir.AngleTo(dir).Degrees < 20);

                    return (position, matches: matchesDist && hasCorrectWallDir && isInSameRoom);
                }
                case FollowPathPosition.Up:
                    // Up and Down need the point straight above or below the pipe (dir.Z near ±1
                    // to 4 decimals) and a non-vertical pipe.
                    return (position, matches: matchesDist && Precision.AlmostEqual(dir.Z, 1, 4) &&
                                               !refPipeIsVertical);
                case FollowPathPosition.Down:
                    return (position, matches: matchesDist && Precision.AlmostEqual(dir.Z, -1, 4) &&
                                               !refPipeIsVertical);
                default:
                    throw new ArgumentException();
            }
        }
    }
}
