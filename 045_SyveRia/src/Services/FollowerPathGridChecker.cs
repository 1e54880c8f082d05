/*
 * Finds the grid positions a following pipe may take beside reference pipe segments. For each
 * room's reference segments, it builds offset copies of the segment's 2D footprint and Z range,
 * chosen by the requested position flags. Each copy is clipped against the room polygon with
 * Clipper, and a copy is kept only when Clipper reports success. The grid then collects the nodes
 * inside each kept polygon and Z range. Those node positions are returned, each tagged with the
 * offset direction that produced it.
 */
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using MathNet.Spatial.Euclidean;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Interfaces.AStar;
using SyveRia.Utils.MathNet;
using static MoreLinq.Extensions.FlattenExtension;

namespace SyveRia.Services
{
    public class FollowerPathGridChecker : IFollowerPathGridChecker
    {
        public List<(IGridIndex position, FollowPathPosition followPathPosition)> GetFollowerPathGridPositions(
            List<RoomReferencePaths> roomReferencePaths, SpaceGrid grid, double distanceToReferencePipe, FollowPathPosition followPathPosition)
        {
            var positions = new List<(IGridIndex position, FollowPathPosition followPathPosition)>();
            // Nothing is produced when no position is requested or the distance is shorter than
            // one grid cell, e.g. grid length 50 with distance 30 returns an empty list.
            if (followPathPosition == FollowPathPosition.None || distanceToReferencePipe < grid.GridLength)
            {
                return positions;
            }

            List<(Polygon2D polygon2D, double loZ, double hiZ, FollowPathPosition position)> polygonsWithZ = new List<(Polygon2D polygon2D, double loZ, double hiZ, FollowPathPosition position)>();
            foreach (var roomRefPath in roomReferencePaths)
            {
                roomRefPath.ReferenceSegments.ForEach(segment =>
                {
                    var polygon = segment.GetPolygon2D();
                    List<(Vector2D offset, double offsetZ, FollowPathPosition position)> offsets = new List<(Vector2D offset, double offsetZ, FollowPathPosition position)>();
                    // Vertical segments ignore Left, Right, Up and Down: any request other than
                    // exactly Center gives four horizontal shifts along plus and minus X and Y,
                    // all tagged Sides, so Center combined with another flag also lands here.
                    if (segment.IsVertical)
                    {
                        if (followPathPosition != FollowPathPosition.Center)
                        {
                            offsets = new List<(Vector2D offset, double offsetZ, FollowPathPosition position)>{
                                (new Vector2D(-distanceToReferencePipe, 0), 0, FollowPathPosition.Sides),
                                (new Vector2D(distanceToReferencePipe, 0), 0, FollowPathPosition.Sides),
                                (new Vector2D(0, distanceToReferencePipe), 0, FollowPathPosition.Sides),
                                (new Vector2D(0, -distanceToReferencePipe), 0, FollowPathPosition.Sides)
                            };
                        }
                        else
                        {
                            offsets = new List<(Vector2D offset, double offsetZ, FollowPathPosition position)>{
                                (new Vector2D(0, 0), 0, FollowPathPosition.Center)
                            };
                        }
                    }
                    else
                    {
                        // For non-vertical segments each set flag adds its own candidate, so
                        // combined flags give several copies; Up and Down shift only the Z range,
                        // e.g. distance 100 with Up turns Z 0..50 into 100..150.
                        if (followPathPosition.HasFlag(FollowPathPosition.Left))
                        {
                            offsets.Add((segment.SideDirection2D.ScaleBy(distanceToReferencePipe), 0, FollowPathPosition.Left));
                        }
                        if (followPathPosition.HasFlag(FollowPathPosition.Right))
                        {
                            offsets.Add((segment.SideDirection2D.ScaleBy(-distanceToReferencePipe), 0, FollowPathPosition.Right));
                        }
                        if (followPathPosition.HasFlag(FollowPathPosition.Up))
                        {
                            offsets.Add((new Vector2D(0, 0), distanceToReferencePipe, FollowPathPosition.Up));
                        }
                        if (followPathPosition.HasFlag(FollowPathPosition.Down))
                        {
                            offsets.Add((new Vector2D(0, 0), -distanceToReferencePipe, FollowPathPosition.Down));
                        }
                        if (followPathPosition.HasFlag(FollowPathPosition.Center))
                        {
                            offsets.Add((new Vector2D(0, 0), 0, FollowPathPosition.Center));
                        }
                    }
                    // Each candidate is translated and Z-shifted, then clipped to the room; every
                    // clipped part becomes its own entry sharing that candidate's Z range and tag,
                    // and an empty successful clip contributes nothing.
                    var additionalPolyonsWithZ = offsets
                        .Select(vec => (polygon: polygon.TranslateBy(vec.offset), loZ: segment.LoZ + vec.offsetZ, hiZ: segment.HiZ + vec.offsetZ, position: vec.position))
                        .Select(
                            info => CheckIfInsideRoom(info.polygon, info.loZ, info.hiZ, info.position, roomRefPath.RoomPolygon2D)
                        )
                        .Where(info => info.isInside)
                        .SelectMany(info => info.followPathPolygon3D.insideParts.Select(p => (p, info.followPathPolygon3D.loZ, info.followPathPolygon3D.hiZ, info.followPathPolygon3D.position)))
                        .ToList();
                    // Results accumulate across all segments and rooms without removing
                    // duplicates, so overlapping candidates can yield the same node more than
                    // once.
                    polygonsWithZ = polygonsWithZ.Concat(additionalPolyonsWithZ).ToList();
                    return;

                });
            }

            // Only elements that are node and position tuples with a non-null node survive, and
            // each becomes the node's grid index paired with its tag.
            positions = polygonsWithZ
            .SelectMany(polyInfo => grid.GetNodesInside(polyInfo.polygon2D, polyInfo.loZ, polyInfo.hiZ)
                .Select(node => (node, polyInfo.position)))
                .Flatten()
                .OfType<(SpaceGridNode node, FollowPathPosition position)>()
                .Where(info => info.node != null)
                .Select(info => (info.node.Position, info.position))
            .ToList();

            return positions;
        }

        /// <summary>
        /// Intersects the follow footprint with the room polygon, returning the clipped parts with
        /// true when Clipper succeeds, or the unclipped footprint with false, which the caller
        /// drops.
        /// </summary>
        private (

                (List<Polygon2D> insideParts, double loZ, double hiZ, FollowPathPosition position) followPathPolygon3D,
                bool isInside
            )
            CheckIfInsideRoom(Polygon2D followPathPolygon2D, double loZ, double hiZ,

                FollowPathPosition position,
                Polygon2D roomPolygon2D)
        {
            ClipperLib.Clipper clipper = new ClipperLib.Clipper();
            // Coordinates are truncated to integers, so fractions are lost, e.g. 12.9 becomes 12;
            // the room is the clip polygon and the footprint the subject.
            clipper.AddPolygon(roomPolygon2D.Vertices.Select(v => new ClipperLib.IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptClip);
            clipper.AddPolygon(followPathPolygon2D.Vertices.Select(v => new ClipperLib.IntPoint((int)v.X, (int)v.Y)).ToList(), PolyType.ptSubject);

            List<List<ClipperLib.IntPoint>> solution = new List<List<ClipperLib.IntPoint>>();

            if (clipper.Execute(ClipType.ctIntersection, solution))
            {
                return (
                    (
                        solution.Select(s => new Polygon2D(s.Select(v => new Point2D(v.X, v.Y)).ToList())).ToList(),
                        loZ, hiZ,
                        position
                    ), true);
            }
            return (((new List<Polygon2D>(new[] { followPathPolygon2D })), loZ, hiZ, position), false);

        }
    }
}
