/*
 * Prepares parameters for radiator-heating layouts. After the common base preparation, it assigns
 * a weight to every obstacle, terminal and room that is weighable, using fixed per-type tables.
 * When the route options ask for fixed room outlines, it also moves room outline edges onto nearby
 * parallel wall lines. Afterwards it trims the small spikes that snapping leaves in those
 * outlines. The static helpers for lengthening segments and for filtering segments by direction
 * work on plain vertex and segment lists, so they can be called without an instance.
 */
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Interfaces.Data.Parameter;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Models.Preparations.Services.DomainSpecific
{
    internal class RadiatorHeatingParameterPreparationService : CommonParameterPreparationService
    {
        public RadiatorHeatingParameterPreparationService(IGeometryPreparationService geometry, ISpaceOrientationService orientation) : base(geometry, orientation)
        {

        }

        /// <summary>
        /// The base preparation runs first, so the weighting and snapping below work on a parameter
        /// the common service has already processed.
        /// </summary>
        public override void Prepare(IMADParameter parameter)
        {
            base.Prepare(parameter);

            // These three weighting passes are independent of each other, and each one overwrites
            // any weight already set on the items it visits.
            PrepareWeightsForObstacles(parameter);
            PrepareWeightsForTerminals(parameter);
            PrepareWeightsForRooms(parameter);

            // A null Options or RouteOptions makes this comparison false, so room outlines are
            // changed only when the flag is explicitly true.
            if (parameter?.Options?.RouteOptions?.FixRoomOutlines == true)
            {
                PrepareRoomInflation(parameter);
            }
        }

        private void PrepareWeightsForObstacles(IMADParameter parameter)
        {
            var countryCode = parameter.Options.CountryCode;
            // A null Space or a null collection becomes an empty list, so the loop simply does
            // nothing.
            foreach (var obstacle in parameter.Space?.Obstacles ?? new List<IObstacle>())
            {
                // Only obstacles implementing IWeighable get a weight; others are left as they
                // are.
                if(obstacle is IWeighable weighable)
                    weighable.Weight = GetWeight(obstacle.Type);
            }
        }

        private void PrepareWeightsForTerminals(IMADParameter parameter)
        {
            var countryCode = parameter.Options.CountryCode;
            foreach (var terminal in parameter.Space?.Terminals ?? new List<ITerminal>())
            {
                if (terminal is IWeighable weighable)
                    weighable.Weight = GetWeight(terminal.Type);
            }
        }

        private void PrepareWeightsForRooms(IMADParameter parameter)
        {
            var countryCode = parameter.Options.CountryCode;
            foreach (var room in parameter.Space?.Rooms ?? new List<IRoom>())
            {
                if (room is IWeighable weighable)
                    weighable.Weight = GetWeight(room.Type);
            }
        }
        
        /// <summary>
        /// Changes room outline vertices in place, in two passes per room. The first pass shifts
        /// each room edge onto a parallel wall line within snap range. The second pass removes the
        /// collapsed vertex pairs that shifting can produce.
        /// </summary>
        public static void PrepareRoomInflation(IMADParameter parameter)
        {
            var wallLines = new List<LineSegment2>();

            // wall extrusions with at least three vertices are needed for fix
            var wallExtrusions = parameter.Space.Obstacles
                .Where(o => o.Type.IsWall() && o.Geometry.Type == GeometryType.Extrusion)
                .Select(o => o.Geometry.Data as ExtrusionGeometryData)
                .Where(gd => gd.Outline.Vertices.Count >= 3)
                .ToList();
            
            // doesn't do anything so skip
            if(wallExtrusions.Count == 0)
                return;
            
            // Example: if the shortest segments of two wall outlines are 0.2 and 0.3, the snap
            // distance is the larger one plus 0.01, which is 0.31.
            double snapDistance = GetSnapDistance(wallExtrusions);
            
            foreach (var extrusion in wallExtrusions)
            {
                // Each wall line is lengthened by the snap distance, half at each end, so room
                // corners just past a wall's end still find a nearby match.
                var extrusionLines = extrusion.Outline.LinefyGeometry();
                RadiatorHeatingParameterPreparationService.Extend(extrusionLines, snapDistance);
                wallLines.AddRange(extrusionLines);
            }
            // The threshold used for rooms is widened by a factor of about 1.095; with 0.31 it
            // becomes about 0.34.
            snapDistance = snapDistance * Math.Sqrt(1.2);

            // Room geometry whose Data is not ExtrusionGeometryData casts to null and is dropped
            // by the null-conditional Type check.
            var roomExtrusions = parameter.Space.Rooms
                .Select((IRoom room) => (room.Description, room.Geometry.Data as ExtrusionGeometryData))
                .Where(tuple => tuple.Item2?.Type == GeometryType.Extrusion).ToList();
            
            foreach (var extrusionTuple in roomExtrusions)
            {
                // Edges are processed in order and vertices are read at each step, so an edge sees
                // shared vertices already moved by earlier edges, and later snaps can overwrite
                // them.
                extrusionTuple.Item2.Outline.GetLineSegmentIndexes()
                    .ForEach(rlIndices =>
                    {
                        var rlStart = extrusionTuple.Item2.Outline.Vertices[rlIndices.index1];
                        var rlEnd = extrusionTuple.Item2.Outline.Vertices[rlIndices.index2];
                        var rl = new LineSegment2(rlStart, rlEnd);

                        var snapped = false;

                        // Edges of about zero length are skipped, because they have no usable
                        // direction for the parallel test.
                        if (rl.Length > 0.001)
                        {
                            // Wall lines parallel to the edge within a tolerance of 5 are ranked
                            // by whichever of the edge's endpoints lies closer to them; the
                            // nearest one comes first.
                            var matches = wallLines.Where(wl => rl.AreParallel(wl, 5d))
                            .Select(
                                wl =>
                                {
                                    Vector2 startPoint, endPoint;
                                    var start = wl.ClosestDistanceTo(rlStart, out startPoint);
                                    var end = wl.ClosestDistanceTo(rlEnd, out endPoint);
                                    return (start, startPoint, end, endPoint);
                                }).OrderBy(matchWallPoints => Math.Min(matchWallPoints.start, matchWallPoints.end)).ToList();
                            // With no parallel wall, this gives a default tuple whose distances
                            // are 0, which fails both range checks below, so nothing snaps.
                            var match = matches.FirstOrDefault();

                            // A start distance of 0.01 or less counts as already on the wall, so
                            // only gaps between 0.01 and the snap distance cause a move; the end
                            // point is tried only if the start does not qualify.
                            if (match.start > 0.01 &&
                                match.start < snapDistance)
                            {
                                snapped = true;

                                // The shift is the offset from the edge's start to its projection
                                // on a line through the wall point that runs in the edge's
                                // direction. Both ends move by this same vector, so the edge
                                // slides sideways without turning.
                                var snap =
                                    Line2.FromDir(match.startPoint, rl.Direction).NearestPointOnLine(rl.Start).Subtract(rl.Start);
                                rlStart = rlStart.Add(snap);
                                rlEnd = rlEnd.Add(snap);
                            }
                            else if (match.end > 0.01 
                                && match.end < snapDistance)
                            {
                                snapped = true;
                                
                                var snap =
                                    Line2.FromDir(match.endPoint, rl.Direction).NearestPointOnLine(rl.End).Subtract(rl.End);
                                rlStart = rlStart.Add(snap);
                                rlEnd = rlEnd.Add(snap);
                            }
                        }

                        // Unsnapped edges write nothing back, so their vertices keep any values
                        // set by neighbouring edges.
                        if (!snapped)
                            return;
                        
                        extrusionTuple.Item2.Outline.Vertices[rlIndices.index1] = rlStart;
                        extrusionTuple.Item2.Outline.Vertices[rlIndices.index2] = rlEnd;
                    });

                // Looks at every window of four vertices, v0 to v3, that fits without wrapping
                // past the end of the list. It marks v1 and v2 when they coincide and v3 lies
                // within 0.1 of segment v0–v1 on v0's side. It also marks v3 when v0 is within 0.1
                // of it.
                var removable = extrusionTuple.Item2.Outline.Vertices
                    .SelectMany((vertex, index) =>
                    {
                        // The window stops at count minus 4, so no vertex near the end of the list
                        // is ever checked together with the start of the list.
                        if (extrusionTuple.Item2.Outline.Vertices.Count <= index + 3)
                        {
                            return new List<int>();
                        }
                        
                        var v1 = extrusionTuple.Item2.Outline.Vertices[index + 1];
                        var v2 = extrusionTuple.Item2.Outline.Vertices[index + 2];

                        if (v1.IsAlmostEqual(v2, 1e-06))
                        {
                            var v0 = extrusionTuple.Item2.Outline.Vertices[index];
                            var v3 = extrusionTuple.Item2.Outline.Vertices[index + 3];

                            if (new LineSegment2(v0, v1).ClosestPointTo(v3, false).DistanceTo(v3) < 0.1 &&
                                v0.DistanceTo(v3) < v1.DistanceTo(v3))
                            {
                                var indexes = new List<int>() {index + 1, index + 2};
                                if (v0.DistanceTo(v3) < 0.1)
                                {
                                    indexes.Add(index + 3);
                                }
                                return indexes;
                            }
                        }

                        return new List<int>();
                    }).ToList();
                
                // Marked indexes are dropped, then Distinct removes any remaining duplicate
                // vertices, which also shortens the outline.
                extrusionTuple.Item2.Outline.Vertices = extrusionTuple.Item2.Outline.Vertices
                    .Where((vertex, index) => removable.All(i => i != index)).Distinct().ToList();
            }
        }

        /// <summary>
        /// An empty list would make Max throw, which is why the caller returns early when there are
        /// no wall extrusions.
        /// </summary>
        private static double GetSnapDistance(List<ExtrusionGeometryData> extrusions)
        {
            return extrusions.ConvertAll(extrusion => extrusion.Outline.GetShortestSegmentLength(0.1)).Max() + 0.01;
        }

        /// <summary>
        /// Replaces each list entry with its lengthened segment, so the caller's list holds the
        /// lengthened versions.
        /// </summary>
        public static void Extend(List<LineSegment2> segments, double distance)
        {
            for (var i = 0; i < segments.Count; i++)
            {
                segments[i] = Extend(segments[i], distance);
            }
        }

        /// <summary>
        /// The start moves back by half the distance along Direction and the end moves forward by
        /// the same amount.
        /// </summary>
        public static LineSegment2 Extend(LineSegment2 segment, double distance)
        {
            segment.Start = segment.Start + (segment.Direction * ( - (distance / 2)));
            segment.End = (segment.End + (segment.Direction * ((distance / 2))));
            return segment;
        }

        /// <summary>
        /// Keeps only the closed-polygon edges of the new vertices that are longer than 0.01 and
        /// parallel, within 1e-06, to some edge of the original closed polygon.
        /// </summary>
        public static List<LineSegment2> GetLineSegmentsWithValidDirection(List<Vector2> vertices,
            List<Vector2> originalVerticies)
        {
            var originalLines = new List<LineSegment2>();

            for (int i = 0; i < originalVerticies.Count; i++)
            {
                // The last index wraps to 0, so each polygon also gets its closing edge from the
                // last vertex back to the first.
                var next = i < originalVerticies.Count - 1 ? i + 1 : 0;
                var v1 = originalVerticies[i];
                var v2 = originalVerticies[next];
                var line = new LineSegment2(v1, v2);
                originalLines.Add(line);
            }
            
            var fixedLines = new List<LineSegment2>();

            for (int i = 0; i < vertices.Count; i++)
            {
                var next = i < vertices.Count - 1 ? i + 1 : 0;
                var v1 = vertices[i];
                var v2 = vertices[next];
                var segment = new LineSegment2(v1, v2);

                if (segment.Length > 0.01)
                {
                    if (originalLines.Exists(originalSegment => originalSegment.AreParallel(segment, 1e-06)))
                    {
                        fixedLines.Add(segment);
                    }
                }
            }

            return fixedLines;
        }

        /// <summary>
        /// Any obstacle type not listed throws ArgumentOutOfRangeException, which stops the whole
        /// preparation.
        /// </summary>
        private float GetWeight(ObstacleType type) => type switch
        {
            ObstacleType.None => 0.00f,
            ObstacleType.WallExternal => 1.00f,
            ObstacleType.WallInternal => 0.90f,
            ObstacleType.WallHeated => 0.90f,
            ObstacleType.Partition => 0.40f,
            ObstacleType.Window => 0.80f,
            ObstacleType.Door => 1.00f,
            ObstacleType.InfiltrationDoor => 0.50f,
            ObstacleType.Other => 0.00f,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };

        /// <summary>
        /// Only None and Radiator have weights; any other terminal type throws.
        /// </summary>
        private float GetWeight(TerminalType type) => type switch
        {
            TerminalType.None => 0.00f,
            TerminalType.Radiator => 0.90f,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };

        /// <summary>
        /// The room weights run from 0 to 1, and HeatedPartition is the only type weighted 1.
        /// </summary>
        private float GetWeight(RoomType type) => type switch
        {
            RoomType.Normal => 0.00f,
            RoomType.WithLargeTemperatureFluctuation => 0.10f,
            RoomType.NearbyExteriorNotForFurtherRetriction => 0.15f,
            RoomType.NearbdExteriorWithFurtherRetriction => 0.15f,
            RoomType.ExteriorFurtherRetriction => 0.20f,
            RoomType.OutdoorWithLargeTemperatureFluctuation => 0.10f,
            RoomType.Indoor => 0.05f,
            RoomType.IndoorAddBranchRooms => 0.05f,
            RoomType.Other => 0.00f,
            RoomType.StairIndoor => 0.05f,
            RoomType.HeatedPartition => 1.00f,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
        };
    }
}
