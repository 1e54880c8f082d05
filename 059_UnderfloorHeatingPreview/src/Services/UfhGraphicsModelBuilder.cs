/*
 * Turns room, grid and route data into lists of GraphicsShape records in display coordinates, then
 * paints single records onto a SkiaSharp canvas. Two families of builders exist: one reads an
 * AreaGrid2D with its ready-made cell lists, the other reads a TravelingSalesManGrid2D whose Int2
 * cell indices the grid turns into polygons or points. Every model point is shifted by an origin,
 * scaled by factor and measured down from height, either inline, through GetScaledPoint or through
 * the injected converter. DrawGraphicsShapes depends on the layouts the builders set, such as two
 * points per line and corner-plus-size for ellipses.
 */
using ClipperLib;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using MoreLinq;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;
using UnderfloorHeating.Preview.Interfaces;

namespace UnderfloorHeating.Preview.Services
{
    /// <summary>
    /// Keeps no state between calls beyond its two injected helpers, so each builder method depends
    /// only on its arguments. Each method returns a new list, and the caller chooses the order in
    /// which the lists are drawn.
    /// </summary>
    public class UfhGraphicsModelBuilder : IUfhGraphicsModelBuilder
    {
        /// <summary>
        /// Maps model points to display points for most builders. It is always called with factor,
        /// the origin, height and a trailing 0. The room outlines and the route helpers instead
        /// apply the flip formula inline or through GetScaledPoint.
        /// </summary>
        private readonly IDisplayCoordinateConverter _displayCoordinateConverter;
        /// <summary>
        /// Used only by the double-pipe branch of the point-list GetRouteModel, which asks it for
        /// two parallel copies of a route.
        /// </summary>
        private readonly IPolyline2DOffsetter _polyline2DOffsetter;

        public UfhGraphicsModelBuilder(
            IDisplayCoordinateConverter displayCoordinateConverter, IPolyline2DOffsetter polyline2DOffsetter)
        {
            _displayCoordinateConverter = displayCoordinateConverter;
            _polyline2DOffsetter = polyline2DOffsetter;
        }

        public List<GraphicsShape> GetRoomModel(AreaGrid2D areaGrid2D, double factor, double height,
            bool showExternalArea)
        {
            // Every coordinate in this method is made relative to this corner of the normalized
            // bounding box, so the room's drawing starts at the display origin.
            Point2D originPoint = areaGrid2D.NormalizedBoundingBox.Item1;
            var externalWalls = areaGrid2D.NormalizedExternalWalls;
            // The room outline is drawn thinner (3) when external walls exist, because those walls
            // are drawn again on top at thickness 8. With no external walls the outline gets 5.
            int wallThickness = externalWalls != null && externalWalls.Any() ? 3 : 5;

            // Appending the first vertex closes the ring, so Pairwise also yields the edge from
            // the last vertex back to the first. A 4-vertex room gives 5 points and 4 lines. Each
            // endpoint is mapped as x' = (x - origin.X) * factor and y' = height - (y - origin.Y)
            // * factor. For example, origin (0,0), factor 2 and height 100 turn point (10,5) into
            // (20,90), which flips Y so model-up becomes screen-up. First() throws when the vertex
            // list is empty.
            var roomWalls = areaGrid2D.NormalizedRoomAreaVertices.Concat(new[]
                {
                    areaGrid2D.NormalizedRoomAreaVertices.First(),
                }).Pairwise((
                    p1, p2) => new GraphicsShape()
                {
                    _shapeType = GraphicsShapeType.Line,
                    _strock_color = InternalColor.Blue,
                    _thickness = wallThickness,
                    _shapePoints =
                    {
                        new Point2D((float)((p1.X - originPoint.X) * factor),
                            (float)(height - (p1.Y - originPoint.Y) * factor)),
                        new Point2D((float)((p2.X - originPoint.X) * factor),
                            (float)(height - (p2.Y - originPoint.Y) * factor)),
                    }
                }).ToList();

            // Clipper works on integer points, so each vertex is cast to int and any fractional
            // part is truncated before the offset.
            var outerPolygonCalc = new List<List<IntPoint>>
            {
                areaGrid2D.NormalizedRoomAreaVertices.Select(pt => new IntPoint((int)pt.X, (int)pt.Y)).ToList()
            };

            // The negated DistanceFromWall moves the outline inward, which gives the line the
            // pipes must keep clear of. If the offset removes the polygon entirely (a room
            // narrower than twice the distance), FirstOrDefault yields null and no inner lines are
            // drawn.
            var outerPolygon = Clipper.OffsetPolygons(outerPolygonCalc, -areaGrid2D.UserParameters.DistanceFromWall)
                .FirstOrDefault();
            // The outline is copied into a list so the first point can be appended, which closes
            // the ring the same way as the walls above. The null-conditional chain carries a null
            // result through to roomLines.
            var outerWalls = outerPolygon?.ToList();
            outerWalls?.Add(outerWalls.First());
            var roomLines = outerWalls?.Pairwise((
                p1, p2) => new GraphicsShape()
            {
                _shapeType = GraphicsShapeType.Line,
                _strock_color = InternalColor.LightBlue,
                _thickness = 1,
                _shapePoints =
                {
                    new Point2D((float)((p1.X - originPoint.X) * factor),
                        (float)(height - (p1.Y - originPoint.Y) * factor)),
                    new Point2D((float)((p2.X - originPoint.X) * factor),
                        (float)(height - (p2.Y - originPoint.Y) * factor)),
                }
            }).ToList();

            // External walls are drawn as single thick segments between their start and end
            // points. A null wall collection becomes an empty list, so the final concatenation
            // never sees null.
            var exteriorWallsShape = areaGrid2D.NormalizedExternalWalls?.Select(ew =>
            {
                var newPoint1 = _displayCoordinateConverter.ConvertToDisplayCoordinates(ew.StartPoint, factor,
                    originPoint, height, 0);
                var newPoint2 = _displayCoordinateConverter.ConvertToDisplayCoordinates(ew.EndPoint, factor, originPoint,
                    height, 0);

                return new GraphicsShape()
                {
                    _shapeType = GraphicsShapeType.Line,
                    _strock_color = InternalColor.Blue,
                    _thickness = 8,
                    _shapePoints =
                    {
                        new Point2D((float)newPoint1.X, (float)newPoint1.Y),
                        new Point2D((float)newPoint2.X, (float)newPoint2.Y),
                    }
                };
            }).ToList() ?? new List<GraphicsShape>();

            // The walls come first, then the inset line, then the external walls. A null inset
            // result from the Clipper step is replaced with an empty list here.
            return roomWalls.Concat(roomLines ?? new List<GraphicsShape>()).Concat(exteriorWallsShape).ToList();
        }

        /// <summary>
        /// Draws each obstacle cell as a round dot as wide as the cell. cell.Point is read with
        /// .Value, so every obstacle cell must carry a point.
        /// </summary>
        public List<GraphicsShape> GetObstacleCellModel(AreaGrid2D areaGrid2D, double factor, double height)
        {
            return areaGrid2D.ObstacleAreaCells.Select(cell =>
                {
                    // The dot size is the cell size in display units. For example, a CellSize of
                    // 10 at factor 2 gives a dot 20 across.
                    var dotWidth = cell.CellSize * factor;
                    var dotHeight = cell.CellSize * factor;
                    var scaledPoint =
                        _displayCoordinateConverter.ConvertToDisplayCoordinates(cell.Point.Value, factor,
                            areaGrid2D.NormalizedBoundingBox.Item1, height, 0d);
                    // For ellipses the first stored point is the top-left corner, which is the
                    // centre minus half the size, and the second point holds width and height
                    // rather than a position. A centre at (50,50) with size 20 is stored as
                    // (40,40) and (20,20). DrawGraphicsShapes reverses this.
                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledEllipse,
                        _strock_color = InternalColor.LightGray,
                        _fill_color = InternalColor.LightGray,
                        _thickness = 1,
                        _shapePoints =
                        {
                            new Point2D((float)(scaledPoint.X - dotWidth / 2d),
                                (float)(scaledPoint.Y - dotHeight / 2d)),
                            new Point2D((float)dotWidth, (float)dotHeight),
                        }
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Only free cells that are in neither near-wall list are drawn, so cells already shown by
        /// the two near-wall builders are not outlined a second time.
        /// </summary>
        public List<GraphicsShape> GetFreeCellModels(AreaGrid2D areaGrid2D, double factor, double height)
        {
            return areaGrid2D.FreeAreaCells.Where(cell =>
                    !areaGrid2D.NearWallCells.Contains(cell) && !areaGrid2D.NearExternalWallCells.Contains(cell))
                .Select(cell =>
                {
                    // Each corner of the cell box is mapped separately, so the cell stays a
                    // polygon and is not reduced to a dot.
                    var vertices = cell.CellBox.Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                areaGrid2D.NormalizedBoundingBox.Item1, height, 0d);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    // The Polygon type is drawn as an outline only, with no fill, so these cells
                    // appear as a black grid.
                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.Polygon,
                        _thickness = 2,
                        _strock_color = InternalColor.Black,
                        _shapePoints = vertices
                    };
                }).ToList();
        }

        /// <summary>
        /// Draws every near-wall cell as a closed, filled path: light blue inside with a blue
        /// border.
        /// </summary>
        public List<GraphicsShape> GetNearWallModels(AreaGrid2D areaGrid2D, double factor, double height)
        {
            return areaGrid2D.NearWallCells.Select(cell =>
                {
                    var vertices = cell.CellBox.Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                areaGrid2D.NormalizedBoundingBox.Item1, height, 0d);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = InternalColor.LightBlue,
                        _strock_color = InternalColor.Blue,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Draws the cells near external walls in the same way as the near-wall cells, but with a
        /// chartreuse fill and a dark blue border.
        /// </summary>
        public List<GraphicsShape> GetNearExternalWallModels(AreaGrid2D areaGrid2D, double factor,
            double height)
        {
            return areaGrid2D.NearExternalWallCells.Select(cell =>
                {
                    var vertices = cell.CellBox.Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                areaGrid2D.NormalizedBoundingBox.Item1, height, 0d);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = InternalColor.Chartreuse,
                        _strock_color = InternalColor.DarkBlue,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                })
                .ToList();
        }

        /// <summary>
        /// ColdAreaGridCells groups cells by level, and each level gets its own green shade.
        /// </summary>
        public List<GraphicsShape> GetColdAreaModels(AreaGrid2D areaGrid2D, double factor, double height)
        {
            var levelColors = new Dictionary<int, InternalColor>
            {
                [1] = InternalColor.DarkSeaGreen,
                [2] = InternalColor.LightGreen,
                [3] = InternalColor.LimeGreen,
                [4] = InternalColor.MediumSeaGreen,
                [5] = InternalColor.GreenYellow,
            };
            return areaGrid2D.ColdAreaGridCells.SelectMany(levelCells =>
                    levelCells.Value.Select(cell =>
                    {
                        var vertices = cell.CellBox.Vertices.Select(
                            v =>
                            {
                                var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v,
                                    factor,
                                    areaGrid2D.NormalizedBoundingBox.Item1,
                                    height, 0d);
                                return new Point2D((float)pt.X, (float)pt.Y);
                            }).ToList();

                        // Any level without its own entry uses the level-5 colour. For example,
                        // levels 0 and 7 are both drawn GreenYellow.
                        return new GraphicsShape()
                        {
                            _shapeType = GraphicsShapeType.FilledPath,
                            _fill_color = levelColors.ContainsKey(levelCells.Key)
                                ? levelColors[levelCells.Key]
                                : levelColors[5],
                            _strock_color = InternalColor.DarkBlue,
                            _thickness = 2,
                            _shapePoints = vertices
                        };
                    }))
                .ToList();
        }

        /// <summary>
        /// Draws the cells near obstacles as pink filled paths with black borders.
        /// </summary>
        public List<GraphicsShape> GetNearObstaclesModel(AreaGrid2D areaGrid2D, double factor, double height)
        {
            return areaGrid2D.NearObstacleAreaCells.Select(cell =>
                {
                    var vertices = cell.CellBox.Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                areaGrid2D.NormalizedBoundingBox.Item1, height, 0d);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = InternalColor.Pink,
                        _strock_color = InternalColor.Black,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Draws one cell as a dot the size of the cell. Its fill is orange when the cell equals
        /// the grid's entering point cell, and blue otherwise. The border always uses the given
        /// colour pc.
        /// </summary>
        public List<GraphicsShape> GetPointModel(
            GridCell point, AreaGrid2D areaGrid2D, double factor, double height, InternalColor pc)
        {
            var dotWidth = point.CellSize * factor;
            var dotHeight = point.CellSize * factor;
            // Uses GetScaledPoint, the same inline flip formula as the room outline, rather than
            // the injected converter.
            var scaledPoint = GetScaledPoint(point.Point.Value, factor, areaGrid2D.NormalizedBoundingBox.Item1, height);

            var shape = new GraphicsShape
            {
                _shapeType = GraphicsShapeType.FilledEllipse,
                _thickness = 1,
                _strock_color = pc,
                _fill_color = Equals(areaGrid2D.EnteringPointCell, point)
                    ? InternalColor.Orange
                    : InternalColor.Blue,
            };
            // The same corner-plus-size layout as the obstacle dots: the first point is the centre
            // minus half the dot, and the second point is the dot's width and height.
            shape._shapePoints.Add(new Point2D((float)(scaledPoint.X - dotWidth / 2d),
                (float)(scaledPoint.Y - dotHeight / 2d)));
            shape._shapePoints.Add(new Point2D((float)dotWidth, (float)dotHeight));
            return new[] { shape }.ToList();
        }

        /// <summary>
        /// Builds the same room outline as the AreaGrid2D version, but the origin, the inset
        /// distance and the external walls are passed in by the caller. It can also add the grid's
        /// outer cells.
        /// </summary>
        public List<GraphicsShape> GetRoomModel(AutoRouterRoom room, double factor, Point2D originPoint, double height,
            double distanceFromWall,
            List<ExternalWall> externalWalls, TravelingSalesManGrid2D grid, bool showExternalArea)
        {
            // As in the other overload, the room outline is thinner (3) when external walls are
            // drawn over it, and 5 otherwise.
            int wallThickness = externalWalls != null && externalWalls.Any() ? 3 : 5;

            // Closes the AreaPoints ring by repeating the first point, then emits one flipped and
            // scaled line per edge. This requires AreaPoints to be non-empty.
            var roomWalls =
                room.AreaPoints.Concat(new[] { room.AreaPoints.First(), }).Pairwise((
                    p1, p2) => new GraphicsShape()
                {
                    _shapeType = GraphicsShapeType.Line,
                    _strock_color = InternalColor.Blue,
                    _thickness = wallThickness,
                    _shapePoints =
                    {
                        new Point2D((float)((p1.X - originPoint.X) * factor),
                            (float)(height - (p1.Y - originPoint.Y) * factor)),
                        new Point2D((float)((p2.X - originPoint.X) * factor),
                            (float)(height - (p2.Y - originPoint.Y) * factor)),
                    }
                }).ToList();
            // The points are truncated to integers for Clipper, as in the other overload.
            var outerPolygonCalc = new List<List<IntPoint>>
            {
                room.AreaPoints.Select(pt => new IntPoint((int)pt.X, (int)pt.Y)).ToList()
            };

            // An inward offset by distanceFromWall. When the room collapses under the offset, the
            // null result flows through to roomLines and is replaced with an empty list at the
            // return.
            var outerPolygon = Clipper.OffsetPolygons(outerPolygonCalc, -distanceFromWall).FirstOrDefault();
            var outerWalls = outerPolygon?.ToList();
            outerWalls?.Add(outerWalls.First());
            var roomLines = outerWalls?.Pairwise((
                    p1, p2) => new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.Line,
                        _strock_color = InternalColor.LightBlue,
                        _thickness = 1,
                        _shapePoints =
                        {
                            new Point2D((float)((p1.X - originPoint.X) * factor),
                                (float)(height - (p1.Y - originPoint.Y) * factor)),
                            new Point2D((float)((p2.X - originPoint.X) * factor),
                                (float)(height - (p2.Y - originPoint.Y) * factor)),
                        }
                    })
                .ToList();

            // Here the walls are drawn from InnerLine, not from their own start and end points. A
            // null wall list gives no wall shapes.
            var exteriorWallsShape = externalWalls?.Select(ew =>
            {
                var newPoint1 = _displayCoordinateConverter.ConvertToDisplayCoordinates(ew.InnerLine.StartPoint, factor,
                    originPoint, height, 0);
                var newPoint2 = _displayCoordinateConverter.ConvertToDisplayCoordinates(ew.InnerLine.EndPoint, factor,
                    originPoint, height, 0);

                return new GraphicsShape()
                {
                    _shapeType = GraphicsShapeType.Line,
                    _strock_color = InternalColor.Blue,
                    _thickness = 8,
                    _shapePoints =
                    {
                        new Point2D((float)newPoint1.X, (float)newPoint1.Y),
                        new Point2D((float)newPoint2.X, (float)newPoint2.Y),
                    }
                };
            }).ToList() ?? new List<GraphicsShape>();

            var exteriorAreaShapes = new List<GraphicsShape>();
            // Outer cells are added only when the caller asks for them, at least one external wall
            // exists and the grid has inner cells. If any of these fails, exteriorAreaShapes stays
            // empty.
            if (showExternalArea && externalWalls != null && externalWalls.Any() && grid.InnerCells.Any())
            {
                // Each outer cell becomes a polygon from the grid and is drawn as an orange fill
                // with a light gray border of thickness 5.
                exteriorAreaShapes = grid.OuterCells.Select(cell =>
                    {
                        var vertices = grid.GetCellPolygon(cell).Vertices.Select(
                            v =>
                            {
                                var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor, originPoint,
                                    height, 0);
                                return new Point2D((float)pt.X, (float)pt.Y);
                            }).ToList();

                        return new GraphicsShape()
                        {
                            _shapeType = GraphicsShapeType.FilledPath,
                            _fill_color = InternalColor.Orange,
                            _thickness = 5,
                            _strock_color = InternalColor.LightGray,
                            _shapePoints = vertices
                        };
                    })
                    .ToList();
            }

            // The draw order is the same as the other overload, with the exterior area shapes
            // added last.
            return roomWalls.Concat(roomLines ?? new List<GraphicsShape>()).Concat(exteriorWallsShape)
                .Concat(exteriorAreaShapes)
                .ToList();
        }

        /// <summary>
        /// Obstacle cells given as Int2 indices are turned into absolute points by the grid. They
        /// are drawn as dots one pipe distance across, rather than one cell across.
        /// </summary>
        public List<GraphicsShape> GetObstacleCellModel(List<Int2> obstacles, double factor, double pipeDistance,
            double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint)
        {
            // Computed once because the size is the same for every dot. For example, a
            // pipeDistance of 15 at factor 2 gives dots 30 across.
            var dotWidth = pipeDistance * factor;
            var dotHeight = pipeDistance * factor;
            return
                obstacles.Select(cell =>
                    {
                        var scaledPoint = _displayCoordinateConverter.ConvertToDisplayCoordinates(
                            grid.GetAbsolutePoint(cell), factor, originPoint, height, 0d);
                        return new GraphicsShape()
                        {
                            _shapeType = GraphicsShapeType.FilledEllipse,
                            _fill_color = InternalColor.LightGray,
                            _strock_color = InternalColor.LightGray,
                            _thickness = 1,
                            _shapePoints =
                            {
                                new Point2D((float)(scaledPoint.X - dotWidth / 2d),
                                    (float)(scaledPoint.Y - dotHeight / 2d)),
                                new Point2D((float)dotWidth, (float)dotHeight),
                            }
                        };
                    })
                    .ToList();
        }

        /// <summary>
        /// Turns a list of grid cells into pipe lines by handing their points to the point-list
        /// overload, with a pipe distance fixed at 1.
        /// </summary>
        public List<GraphicsShape> GetRouteModel(
            AreaGrid2D areaGrid2D, List<GridCell> route, double factor, double height, bool isDoubleType,
            bool supplyIsOnLeft)
        {
            // A null cell, or a cell with no point, becomes new Point2D(). This keeps the list the
            // same length but puts a vertex at (0,0). The first call always asks for the supply
            // side. For a single pipe it falls through to the red polyline branch, which returns
            // lines only because isSupply is true.
            var res = GetRouteModel(route.Select(gc => gc?.Point ?? new Point2D()).ToList(), factor,
                areaGrid2D.NormalizedBoundingBox.Item1, height, isDoubleType, 1d, true, false, supplyIsOnLeft);
            // For a double pipe, the return side is built by a second call with isSupply false and
            // appended after the supply lines.
            if (isDoubleType)
            {
                var returnRouteModel = GetRouteModel(route.Select(gc => gc?.Point ?? new Point2D()).ToList(), factor,
                    areaGrid2D.NormalizedBoundingBox.Item1, height, true, 1d, false, false, supplyIsOnLeft);
                res = res.Concat(returnRouteModel).ToList();
            }
            
            return res;
        }

        /// <summary>
        /// Renders one side of a pipe route. Which branch runs depends first on isDoubleType, then
        /// on isReturnOutsideRoom, and otherwise falls back to a plain red polyline.
        /// </summary>
        public List<GraphicsShape> GetRouteModel(List<Point2D> route, double factor, Point2D originPoint,
            double height, bool isDoubleType, double pipeDistance, bool isSupply, bool isReturnOutsideRoom,
            bool supplyIsOnLeft)
        {
            if (isDoubleType)
            {
                // Red marks supply and dark blue marks return.
                var brush = isSupply ? InternalColor.Red : InternalColor.DarkBlue;
                var thickness = 5;
                // The two sides are offset by a quarter of the pipe distance in opposite
                // directions, and supplyIsOnLeft swaps the signs. With pipeDistance 20 and
                // supplyIsOnLeft true, leftOffset is +5 and rightOffset is -5, so the two pipes
                // lie 10 apart. With pipeDistance 1, as the AreaGrid2D overload passes, they lie
                // 0.5 apart.
                var leftOffset = (supplyIsOnLeft ? 1 : -1) * pipeDistance / 4;
                var rightOffset = (supplyIsOnLeft ? -1 : 1) * pipeDistance / 4;
                var leftList = _polyline2DOffsetter.OffsetPolyline2D(route, leftOffset);
                var rightList = _polyline2DOffsetter.OffsetPolyline2D(route, rightOffset);
                // Appending the last point of the other copy adds a final segment that joins the
                // supply pipe to the return pipe at the far end. Only leftList gets this segment.
                // This call also changes the list the offsetter returned.
                leftList.Add(rightList.Last());

                if (isSupply)
                {
                    // Pairs of points that almost coincide produce null and are filtered out, so
                    // zero-length segments never reach the canvas.
                    return leftList
                        .Pairwise((p1, p2) =>
                        {
                            return p1.DistanceTo(p2).NearlyEquals(0) == false
                                ? GetDisplayLineGeometry(factor, originPoint, height, p1, p2, brush, thickness)
                                : null;
                        })
                        .Where(lg => lg != null)
                        .ToList();
                }
                else
                {
                    // The return side uses the other copy with the same filter. It has no closing
                    // segment, because only leftList was extended.
                    return rightList
                        .Pairwise((p1, p2) =>
                        {
                            return p1.DistanceTo(p2).NearlyEquals(0) == false
                                ? GetDisplayLineGeometry(factor, originPoint, height, p1, p2, brush, thickness)
                                : null;
                        })
                        .Where(lg => lg != null)
                        .ToList();
                }
            }
            else if (isReturnOutsideRoom)
            {
                var brush = InternalColor.LawnGreen;
                var thickness = 5;
                return route
                    .Pairwise(
                        (p1, p2) =>
                        {
                            return p1.DistanceTo(p2).NearlyEquals(0) == false
                                ? GetDisplayLineGeometry(factor, originPoint, height, p1, p2, brush,
                                    thickness)
                                : null;
                        })
                    .Where(lg => lg != null)
                    .ToList();
            }

            // Unlike the branches above, this one keeps zero-length segments and uses
            // GetDisplayLine's fixed thickness of 5.
            var res = route.Pairwise((p1, p2) =>
                    GetDisplayLine(factor, originPoint, height, p1, p2, InternalColor.Red))
                .ToList();
            // The red polyline is returned only for the supply call. Otherwise the result is an
            // empty list, even though the lines were already built.
            return !isSupply ? new List<GraphicsShape>() : res;
        }

        /// <summary>
        /// Colours each segment from its first point: LawnGreen when isReturnOutsideRoom is set,
        /// otherwise red for supply and dark blue for return. A run can therefore change colour in
        /// the middle. Zero-length segments are skipped.
        /// </summary>
        public List<GraphicsShape> GetRouteModel(List<SolutionPoint> route, double factor, Point2D originPoint,
            double height, bool isReturnOutsideRoom = false)
        {
            return route.Pairwise(
                    (p1, p2) =>
                    {
                        var brush = isReturnOutsideRoom ? InternalColor.LawnGreen : p1.IsSupply ? InternalColor.Red : InternalColor.DarkBlue;
                        var thickness = 5;
                        return p1.Point2D.DistanceTo(p2.Point2D).NearlyEquals(0) == false
                            ? GetDisplayLineGeometry(factor, originPoint, height, p1.Point2D, p2.Point2D, brush, thickness)
                            : null;
                    })
                .Where(lg => lg != null)
                .ToList();
        }

        /// <summary>
        /// Draws the route start as a green dot one pipe distance across, using the
        /// corner-plus-size layout.
        /// </summary>
        public List<GraphicsShape> GetStartPointModel(
            Point2D startPoint, double factor, double pipeDistance,
            Point2D originPoint, double height)
        {
            var dotWidth = pipeDistance * factor;
            var dotHeight = pipeDistance * factor;
            var scaledPoint = GetScaledPoint(startPoint, factor, originPoint, height);

            var shape = new GraphicsShape
            {
                _shapeType = GraphicsShapeType.FilledEllipse,
                _fill_color = InternalColor.Green,
                _strock_color = InternalColor.Green,
                _thickness = 1,
            };
            shape._shapePoints.Add(new Point2D((float)(scaledPoint.X - dotWidth / 2d),
                (float)(scaledPoint.Y - dotHeight / 2d)));
            shape._shapePoints.Add(new Point2D((float)dotWidth, (float)dotHeight));
            return new[] { shape }.ToList();
        }

        /// <summary>
        /// Draws the return point as an aqua dot one pipe distance across.
        /// </summary>
        public List<GraphicsShape> GetReturnPointModel(Point2D returnPoint, double factor, double pipeDistance,
            Point2D originPoint,
            double height)
        {
            var dotWidth = pipeDistance * factor;
            var dotHeight = pipeDistance * factor;
            var scaledPoint = GetScaledPoint(returnPoint, factor, originPoint, height);

            var shape = new GraphicsShape
            {
                _shapeType = GraphicsShapeType.FilledEllipse,
                _fill_color = InternalColor.Aqua,
                _strock_color = InternalColor.Aqua,
                _thickness = 1,
            };
            shape._shapePoints.Add(new Point2D((float)(scaledPoint.X - dotWidth / 2d),
                (float)(scaledPoint.Y - dotHeight / 2d)));
            shape._shapePoints.Add(new Point2D((float)dotWidth, (float)dotHeight));
            return new[] { shape }.ToList();
        }

        /// <summary>
        /// Draws each counted turn point as an aqua dot half a pipe distance across. For example, a
        /// pipeDistance of 20 at factor 1 gives dots 10 across, each stored with its corner 5 up
        /// and left of the point.
        /// </summary>
        public List<GraphicsShape> GetCountedTurnPointModels(List<Point2D> turnPoints, double factor,
            double pipeDistance, double height, double distanceFromWall,
            TravelingSalesManGrid2D grid, Point2D originPoint)
        {
            return turnPoints.Select(pt =>
                {
                    var dotWidth = pipeDistance * factor * 0.5;
                    var dotHeight = pipeDistance * factor * 0.5;
                    var scaledPoint = _displayCoordinateConverter.ConvertToDisplayCoordinates(pt, factor, originPoint,
                        height, 0d);
                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledEllipse,
                        _fill_color = InternalColor.Aqua,
                        _strock_color = InternalColor.Aqua,
                        _thickness = 1,
                        _shapePoints =
                        {
                            new Point2D((float)(scaledPoint.X - dotWidth / 2d),
                                (float)(scaledPoint.Y - dotHeight / 2d)),
                            new Point2D((float)dotWidth, (float)dotHeight),
                        }
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Draws each given polygon as a cornflower blue filled path, with the fill and the border
        /// in the same colour, so the edge does not stand out.
        /// </summary>
        public List<GraphicsShape> GetBalancedUncoveredCellRectangleModels(
            List<Polygon2D> balancedUncoveredCellRectangles, double factor,
            double pipeDistance, double height, double distanceFromWall,
            TravelingSalesManGrid2D grid, Point2D originPoint)
        {
            return balancedUncoveredCellRectangles.Select(polygon =>
                {
                    var vertices = polygon.Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                originPoint, height, 0);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = InternalColor.CornflowerBlue,
                        _strock_color = InternalColor.CornflowerBlue,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Draws the grid's near-wall cells, leaving out outer cells and obstacle cells. The
        /// obstacles argument is not read; the cells come from the grid.
        /// </summary>
        public List<GraphicsShape> GetNearWallModels(List<Int2> obstacles, double factor, double pipeDistance,
            double height, double distanceFromWall,
            TravelingSalesManGrid2D grid, Point2D originPoint)
        {
            return grid.CellsNearWalls
                .Where(cell => !grid.OuterCells.Contains(cell) && !grid.CellsWithObstacles.Contains(cell))
                .Select(cell =>
                {
                    var vertices = grid.GetCellPolygon(cell).Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                originPoint, height, 0);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = InternalColor.LightBlue,
                        _strock_color = InternalColor.Blue,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Draws every cell the grid marks as near an external wall, with no filtering, as a
        /// chartreuse fill with a dark blue border.
        /// </summary>
        public List<GraphicsShape> GetNearExternalWallModels(List<Int2> obstacles, double factor, double pipeDistance,
            double height, double distanceFromWall,
            TravelingSalesManGrid2D grid, Point2D originPoint)
        {
            return grid.CellsNearExternalWalls
                .Select(cell =>
                {
                    var vertices = grid.GetCellPolygon(cell).Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                originPoint, height, 0);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = InternalColor.Chartreuse,
                        _strock_color = InternalColor.DarkBlue,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Draws cells grouped by level in shades of green.
        /// </summary>
        public List<GraphicsShape> GetExtendedExternalWallAreaModels(
            Dictionary<int, List<Int2>> levelCells, double factor, double pipeDistance, double height,
            double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint)
        {
            var levelColors = new Dictionary<int, InternalColor>
            {
                [1] = InternalColor.DarkSeaGreen,
                [2] = InternalColor.LightGreen,
                [3] = InternalColor.LimeGreen,
                [4] = InternalColor.MediumSeaGreen,
                [5] = InternalColor.GreenYellow,
            };
            return levelCells.SelectMany(i => i.Value.Select(cell =>
                {
                    var vertices = grid.GetCellPolygon(cell).Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                originPoint, height, 0);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();
                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = levelColors[Math.Min(i.Key, 5)],
                        _strock_color = InternalColor.DarkBlue,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                }))
                .ToList();
        }
        /// <summary>
        /// Draws the remaining usable cells: all available cells except outer cells, obstacle cells
        /// and near-wall cells.
        /// </summary>
        public List<GraphicsShape> GetEmptyCellModels(List<Int2> obstacles, double factor, double pipeDistance,
            double height, double distanceFromWall,
            TravelingSalesManGrid2D grid, Point2D originPoint)
        {
            return grid.GetAvailableCells()
                .Where(cell =>
                    !grid.OuterCells.Contains(cell) && !grid.CellsWithObstacles.Contains(cell) &&
                    !grid.CellsNearWalls.Contains(cell))
                .Select(cell =>
                {
                    var vertices = grid.GetCellPolygon(cell).Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                originPoint, height, 0);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    var shape = new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _strock_color = InternalColor.Black,
                        _fill_color = InternalColor.White,
                        _thickness = 2,
                        _shapePoints = vertices
                    };

                    // A cell whose recorded area is zero is shaded dark gray instead of white,
                    // which sets it apart from usable cells.
                    if (grid.CellAreas[cell] == 0)
                    {
                        shape._fill_color = InternalColor.DarkGray;
                    }

                    return shape;
                })
                .ToList();
        }

        /// <summary>
        /// Draws the cells near obstacles that are neither outer nor obstacle cells, as pink fills
        /// with black borders.
        /// </summary>
        public List<GraphicsShape> GetNearObstaclesModel(List<Obstacle> obstacles, double factor, double pipeDistance,
            Point2D originPoint,
            double height, TravelingSalesManGrid2D grid)
        {
            return grid.CellsNearObstacles
                .Where(cell => !grid.OuterCells.Contains(cell) && !grid.CellsWithObstacles.Contains(cell))
                .Select(cell =>
                {
                    var vertices = grid.GetCellPolygon(cell).Vertices.Select(
                        v =>
                        {
                            var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(v, factor,
                                originPoint, height, 0);
                            return new Point2D((float)pt.X, (float)pt.Y);
                        }).ToList();

                    return new GraphicsShape()
                    {
                        _shapeType = GraphicsShapeType.FilledPath,
                        _fill_color = InternalColor.Pink,
                        _strock_color = InternalColor.Black,
                        _thickness = 2,
                        _shapePoints = vertices
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Paints one shape onto the canvas and returns the same canvas, so calls can be chained.
        /// The branch is chosen by the shape type, and a type with no branch draws nothing.
        /// </summary>
        public SKCanvas DrawGraphicsShapes(GraphicsShape _shape, SKCanvas g)
        {
            var color = SKColors.Black;
            // InternalColor.None leaves the colour black. Any other value is found by reflection
            // as the SKColors static field with the same name. The enum member's name must
            // therefore match an SKColors field exactly, or GetField returns null and GetValue
            // throws.
            if (_shape._strock_color != InternalColor.None)
            {
                color = (SKColor)typeof(SKColors).GetField(_shape._strock_color.ToString()).GetValue(null);
            }
            var fillColor = SKColors.Black;
            if (_shape._fill_color != InternalColor.None)
            {
                fillColor = (SKColor)typeof(SKColors).GetField(_shape._fill_color.ToString()).GetValue(null);
            }

            // A line uses only the first two stored points, so a Line shape must hold at least
            // two.
            if (_shape._shapeType == GraphicsShapeType.Line)
            {
                var _dash_brush = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = _shape._thickness,
                };
                g.DrawLine(new SKPoint((float)_shape._shapePoints[0].X, (float)_shape._shapePoints[0].Y),
                    new SKPoint((float)_shape._shapePoints[1].X, (float)_shape._shapePoints[1].Y), _dash_brush);

            }

            // Both paints draw the same point sequence: the fill-colour paint first, then the
            // stroke-colour paint on top.
            if (_shape._shapeType == GraphicsShapeType.FilledPolygon)
            {
                var _brush = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = fillColor,
                    StrokeWidth = _shape._thickness,
                };
                var _dash_brush = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = _shape._thickness,
                };
                var arr = _shape._shapePoints.Select(_p => new SKPoint((float)_p.X, (float)_p.Y)).ToArray();
                g.DrawPoints(SKPointMode.Polygon, arr, _brush);
                g.DrawPoints(SKPointMode.Polygon, arr, _dash_brush);

            }
            // Builds a path from the first point through each later one, then closes it back to
            // the first. It fills the path, then strokes it, so the border lies over the fill.
            // This needs at least one point.
            if (_shape._shapeType == GraphicsShapeType.FilledPath)
            {
                var _brush = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = fillColor,
                    StrokeWidth = _shape._thickness,
                };
                var _dash_brush = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = _shape._thickness,
                };
                var arr = _shape._shapePoints.Select(_p => new SKPoint((float)_p.X, (float)_p.Y)).ToArray();
                var path = new SKPath();
                path.MoveTo(arr[0]);
                for (var i = 1; i < arr.Length; i++)
                {
                    path.LineTo(arr[i]);
                }
                path.Close();
                g.DrawPath(path, _brush);
                g.DrawPath(path, _dash_brush);
            }
            // The same path as FilledPath, but it is left open and only stroked.
            if (_shape._shapeType == GraphicsShapeType.LinePath)
            {
                var _dash_brush = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = _shape._thickness,
                };
                var arr = _shape._shapePoints.Select(_p => new SKPoint((float)_p.X, (float)_p.Y)).ToArray();
                var path = new SKPath();
                path.MoveTo(arr[0]);
                for (var i = 1; i < arr.Length; i++)
                {
                    path.LineTo(arr[i]);
                }
                g.DrawPath(path, _dash_brush);
            }
            if (_shape._shapeType == GraphicsShapeType.FilledEllipse)
            {
                var _brush = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = fillColor,
                    StrokeWidth = _shape._thickness,
                };
                var _dash_brush = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = _shape._thickness,
                };
                // The stored size is halved and used as the oval's radii, then half the size is
                // added to the top-left corner, which gives the true centre. With a size of 20 at
                // corner (0,0), that gives centre (10,10) and radii 10.
                var width = (float)_shape._shapePoints[1].X / 2;
                var height = (float)_shape._shapePoints[1].Y / 2;
                var startX = (float)_shape._shapePoints[0].X + width;
                var startY = (float)_shape._shapePoints[0].Y + height;
                // Fill first, then the border, so the outline stays visible over the filled dot.
                g.DrawOval(startX, startY, width, height, _brush);
                g.DrawOval(startX, startY, width, height, _dash_brush);
            }
            // Stroke only: the points are joined in order with the border colour, and nothing is
            // filled.
            if (_shape._shapeType == GraphicsShapeType.Polygon)
            {
                var _dash_brush = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = _shape._thickness,
                };
                var arr = _shape._shapePoints.Select(_p => new SKPoint((float)_p.X, (float)_p.Y)).ToArray();
                g.DrawPoints(SKPointMode.Polygon, arr, _dash_brush);
            }
            return g;
        }

        /// <summary>
        /// Makes one line between two model points, mapped with GetScaledPoint. The given colour is
        /// used for both fill and stroke, and the thickness is chosen by the caller.
        /// </summary>
        private GraphicsShape GetDisplayLineGeometry(double factor, Point2D originPoint, double height, Point2D p1, Point2D p2, InternalColor _color, int _thickness)
        {
            var newP1 = GetScaledPoint(p1, factor, originPoint, height);
            var newP2 = GetScaledPoint(p2, factor, originPoint, height);
            return new GraphicsShape()
            {
                _shapeType = GraphicsShapeType.Line,
                _fill_color = _color,
                _strock_color = _color,
                _thickness = _thickness,
                _shapePoints =
                    {
                        new Point2D((float)newP1.X, (float)newP1.Y),
                        new Point2D((float)newP2.X, (float)newP2.Y),
                    }
            };
        }

        /// <summary>
        /// Like GetDisplayLineGeometry, but the thickness is fixed at 5.
        /// </summary>
        private GraphicsShape GetDisplayLine(double factor, Point2D originPoint, double height, Point2D p1, Point2D p2, InternalColor brush)
        {
            var newP1 = GetScaledPoint(p1, factor, originPoint, height);
            var newP2 = GetScaledPoint(p2, factor, originPoint, height);
            return new GraphicsShape()
            {
                _shapeType = GraphicsShapeType.Line,
                _thickness = 5,
                _fill_color = brush,
                _strock_color = brush,
                _shapePoints =
                    {
                        new Point2D((float)newP1.X, (float)newP1.Y),
                        new Point2D((float)newP2.X, (float)newP2.Y),
                    }
            };
        }

        /// <summary>
        /// Shifts the point by the origin, scales it, and flips Y against height. For example,
        /// origin (2,3), factor 10 and height 200 map (5,8) to (30,150).
        /// </summary>
        private Point2D GetScaledPoint(Point2D point, double factor, Point2D originPoint, double height)
        {
            return new Point2D((point.X - originPoint.X) * factor,
                height - (point.Y - originPoint.Y) * factor);
        }
    }
}
