/*
 * Normalises outline geometry in place before design. It walks a parameter's space through its
 * rooms, obstacles and terminals to each geometry, and edits only the outline vertex list of
 * extrusion geometry. A closing vertex that repeats the first is dropped. Four-corner outlines
 * whose corners collapse onto one or two integer grid points are widened by one unit, so they no
 * longer reduce to a point or a line. Results are written back into the passed objects and nothing
 * is returned.
 */
using System;
using System.Linq;
using BelviLix.AutoDesign.Models.Data.Numerics;
using BelviLix.AutoDesign.Models.Data.Parameter;
using BelviLix.AutoDesign.Models.Enums;
using BelviLix.AutoDesign.Models.Interfaces;
using BelviLix.AutoDesign.Models.Interfaces.Data.Numerics;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;
using Geometry = BelviLix.AutoDesign.Models.Data.Numerics.Geometry;

namespace BelviLix.AutoDesign.Models.Preparations.Services
{
    public class GeometryPreparationService : IGeometryPreparationService
    {
        public void Prepare(IMADParameter parameter)
        {
            // The as cast yields null for any implementation other than MADParameter, so such
            // input ends in the ArgumentNullException of the next overload.
            Prepare(parameter as MADParameter);
        }

        public void Prepare(MADParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            Prepare(parameter.Space);
        }

        public void Prepare(Space space)
        {
            if (space == null)
            {
                throw new ArgumentNullException(nameof(space));
            }

            // Rooms come first, then obstacles, then terminals, each changed in place, so a null
            // item that throws partway leaves the items before it already prepared.
            foreach (var room in space.Rooms)
            {
                Prepare(room);
            }

            foreach (var obstacle in space.Obstacles)
            {
                Prepare(obstacle);
            }

            foreach (var terminal in space.Terminals)
            {
                Prepare(terminal);
            }
        }

        public void Prepare(Room room)
        {
            if (room == null)
            {
                throw new ArgumentNullException(nameof(room));
            }

            Prepare(room.Geometry);
        }

        public void Prepare(Obstacle obstacle)
        {
            if (obstacle == null)
            {
                throw new ArgumentNullException(nameof(obstacle));
            }

            Prepare(obstacle.Geometry);
        }

        public void Prepare(Terminal terminal)
        {
            if (terminal == null)
            {
                throw new ArgumentNullException(nameof(terminal));
            }

            Prepare(terminal.Geometry);
        }

        public void Prepare(IGeometry geometry)
        {
            // A geometry that is not the concrete Geometry class reaches the next overload as
            // null.
            Prepare(geometry as Geometry);
        }

        public void Prepare(Geometry geometry)
        {
            // Only extrusion geometry carries an outline to correct; line, height, none and
            // rectangle types pass through unchanged, and any other value throws.
            switch (geometry.Type)
            {
                case GeometryType.Extrusion:
                    Prepare(geometry.ExtrusionData);
                    break;
                case GeometryType.Line:
                case GeometryType.Height:
                case GeometryType.None:
                case GeometryType.Rectangle:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Prepare(ExtrusionGeometryData geometry)
        {
            if (geometry == null)
            {
                throw new ArgumentNullException(nameof(geometry));
            }

            if (geometry.Outline == null)
            {
                throw new ArgumentNullException("geometry.Outline");
            }

            if (geometry.Outline.Vertices == null)
            {
                throw new ArgumentNullException("geometry.Outline.Vertices");
            }

            if (geometry.Outline.Vertices.Count <= 1)
            {
                return;
            }

            //! remove outline closing point
            var first = geometry.Outline.Vertices.First();
            var last = geometry.Outline.Vertices.Last();
            // The comparison is exact, so the last vertex is removed only when it repeats the
            // first exactly, and only one trailing copy is removed.
            if (first.X == last.X && first.Y == last.Y)
            {
                geometry.Outline.Vertices.RemoveAt(geometry.Outline.Vertices.Count - 1);
            }


            //! correct completely aligned rooms

            var vertices = geometry.Outline.Vertices;

            // A closed five-vertex outline reaches this check as four corners once its closing
            // point is gone; other counts keep their vertices.
            if (vertices.Count == 4)
            {
                // Corners are cast to int, which truncates toward zero, so (2.9, -0.4) maps to
                // grid point (2, 0). The number of distinct grid points picks the correction, and
                // three or four leave the outline as it is.
                var extraWidth = 1;

                //! discretisize vertices to fit to grid
                var linePoints = geometry.Outline.Vertices
                    .ConvertAll(p => new Vector2((int)p.X, (int)p.Y)).Distinct()
                    .ToList();

                //! make acceptable rect board
                if (linePoints.Count == 1)
                {
                    // All corners share one grid cell, so corner 0 moves -1 in X, corner 1 +1 in
                    // Y, corner 2 +1 in X and corner 3 -1 in Y. Four corners at (5.2, 5.7) become
                    // (4.2, 5.7), (5.2, 6.7), (6.2, 5.7) and (5.2, 4.7).
                    for (var i = 0; i < 4; i++)
                    {
                        var corner = vertices[i];
                        vertices[i] = new Vector2(corner.X + (i == 2 ? extraWidth : i == 0 ? -extraWidth : 0.0),
                            corner.Y + (i == 3 ? -extraWidth : i == 1 ? extraWidth : 0.0));
                    }
                }

                //! make acceptable line board
                if (linePoints.Count == 2)
                {
                    // Two grid points make the outline a line. The unit direction between them is
                    // negated and turned 90 degrees: for (0, 0) and (10, 0) it goes (10, 0), (1,
                    // 0), (-1, 0) and ends as the normal (0, -1). Its length is non-zero because
                    // the points differ.
                    var direction = linePoints[1] - linePoints[0];
                    direction = -extraWidth * (direction / direction.Length);
                    direction = new Vector2(-direction.Y, direction.X); //! normal

                    for (var i = 0; i < linePoints.Count; i++)
                    {
                        // Matching is by truncated coordinates, so the first and last corners that
                        // fall on the same grid point are both picked before either moves; if only
                        // one corner maps there, that corner is moved twice and ends at its
                        // starting point.
                        var firstIndex = vertices.FindIndex(p =>
                            (int)p.X == (int)linePoints[i].X && (int)p.Y == (int)linePoints[i].Y);
                        var lastIndex = vertices.FindLastIndex(p =>
                            (int)p.X == (int)linePoints[i].X && (int)p.Y == (int)linePoints[i].Y);

                        // With corners (0, 0), (10, 0), (10, 0), (0, 0), the first pass moves
                        // corner 0 to (0, -1) and corner 3 to (0, 1), and the second moves corners
                        // 1 and 2 to (10, -1) and (10, 1), giving a band two units wide.
                        vertices[firstIndex] = vertices[firstIndex] + direction;
                        vertices[lastIndex] = vertices[lastIndex] - direction;
                    }
                }
            }
        }
    }
}
