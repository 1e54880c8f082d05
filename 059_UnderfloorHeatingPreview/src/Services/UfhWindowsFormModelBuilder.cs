/*
 * Builds lists of WPF shapes that preview an underfloor heating layout on a canvas: room outlines,
 * the contour kept clear of the walls, external walls, grid cell categories, obstacles, entry and
 * start dots, and pipe routes. Two families of methods exist side by side: one reads everything
 * from an AreaGrid2D and uses its NormalizedBoundingBox.Item1 as the origin, the other takes a
 * TravelingSalesManGrid2D, cell or point lists and an explicit originPoint. Every world point
 * reaches the canvas either through the injected IDisplayCoordinateConverter or through
 * GetScaledPoint, which subtracts the origin, multiplies by factor and flips Y against height.
 * Each call builds fresh brushes and shapes and returns them for the caller to add to a canvas.
 * Dots are placed with Canvas.SetLeft/SetTop, so they only land in the right spot inside a Canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ClipperLib;
using MathNet.Spatial.Euclidean;
using SyveRia.Extensions;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.Grid;
using MoreLinq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Common.Models.Grid;
using UnderfloorHeating.Preview.Interfaces;
using Size = System.Windows.Size;

namespace UnderfloorHeating.Preview.Services
{
	/// <summary>
	/// Holds no mutable state beyond the two readonly services, so its methods can be called in any
	/// order and repeatedly for redraws.
	/// </summary>
	public class UfhWindowsFormModelBuilder : IUfhWindowsFormModelBuilder
	{
		/// <summary>
		/// Maps a world point to canvas coordinates from factor, an origin, the canvas height and
		/// an extra offset that most calls here pass as 0.
		/// </summary>
		private readonly IDisplayCoordinateConverter _displayCoordinateConverter;
		/// <summary>
		/// Produces a polyline parallel to a route at a signed distance; the sign picks the side,
		/// which is how supply and return pipes of a double route are separated.
		/// </summary>
		private readonly IPolyline2DOffsetter _polyline2DOffsetter;

		public UfhWindowsFormModelBuilder(IDisplayCoordinateConverter displayCoordinateConverter,
			IPolyline2DOffsetter polyline2DOffsetter)
		{
			_displayCoordinateConverter = displayCoordinateConverter;
			_polyline2DOffsetter = polyline2DOffsetter;
		}

		/// <summary>
		/// Returns the room outline, then the inner contour at DistanceFromWall, then the external
		/// walls; when added in this order to a Canvas, later shapes render above earlier ones.
		/// </summary>
		public List<Shape> GetRoomModel(AreaGrid2D areaGrid2D, double factor, double height, bool showExternalArea)
		{
			// The ?? binds tighter than ?:, so a null wall list counts as no walls and gives the
			// thicker 5-pixel outline; with external walls present the outline drops to 3 so the
			// 8-pixel wall lines stand out.
			var wallThickness = areaGrid2D.NormalizedExternalWalls?.Any() ?? false ? 3 : 5;
			// Appending the first vertex closes the loop, so Pairwise yields one segment per
			// vertex: a 4-vertex room gives 5 points and 4 lines. Points are scaled directly
			// without subtracting an origin, e.g. factor 2, height 400, point (10, 30) gives (20,
			// 340).
			var lines = areaGrid2D.NormalizedRoomAreaVertices.Concat(new[] {
					areaGrid2D.NormalizedRoomAreaVertices.First()
				})
				.Pairwise((p1, p2) => new Line
				{
					X1 = p1.X * factor,
					Y1 = height - p1.Y * factor,
					X2 = p2.X * factor,
					Y2 = height - p2.Y * factor,
					StrokeThickness = wallThickness,
					Stroke = Brushes.Blue
				}).ToList<Shape>();

			// A negative delta shrinks the room inward by DistanceFromWall. Vertices are cast to
			// int first, so 12.9 becomes 12. When the offset leaves no polygon, FirstOrDefault
			// gives null and no contour lines are drawn.
			var offsettedPoints = Clipper.OffsetPolygons(new List<List<IntPoint>>
			{
				areaGrid2D.NormalizedRoomAreaVertices.Select(pt => new IntPoint((int) pt.X,
						(int) pt.Y))
					.ToList()
			}, -areaGrid2D.UserParameters.DistanceFromWall)
			.FirstOrDefault()
			?.ToList();

			// Closes the contour the same way as the outline; the null-conditional skips it when
			// the offset produced nothing.
			offsettedPoints?.Add(offsettedPoints.First());
			var lightLines = offsettedPoints?.Pairwise((p1, p2) => new Line
				{
					X1 = p1.X * factor,
					Y1 = height - p1.Y * factor,
					X2 = p2.X * factor,
					Y2 = height - p2.Y * factor,
					StrokeThickness = 1,
					Stroke = Brushes.LightBlue
				})
				.ToList<Shape>();

			// External walls go through the converter with the bounding box corner as origin; a
			// null wall list becomes an empty list so the final Concat needs no null check.
			var extWalls = areaGrid2D.NormalizedExternalWalls?.Select(ew =>
				{
					var startPoint = _displayCoordinateConverter.ConvertToDisplayCoordinates(
						ew.StartPoint, factor, areaGrid2D.NormalizedBoundingBox.Item1, height, 0);
					var endPoint = _displayCoordinateConverter.ConvertToDisplayCoordinates(
						ew.EndPoint, factor, areaGrid2D.NormalizedBoundingBox.Item1, height, 0);
					return new Line
					{
						X1 = startPoint.X,
						Y1 = startPoint.Y,
						X2 = endPoint.X,
						Y2 = endPoint.Y,
						StrokeThickness = 8,
						Stroke = Brushes.Blue
					};
				})
				.ToList<Shape>() ?? new List<Shape>();


			var brickBrush = new DrawingBrush
			{
				Viewport = new Rect(0, 0, 20, 20),
				ViewportUnits = BrushMappingMode.Absolute,
				Viewbox = new Rect(0, 0, 20, 20),
				ViewboxUnits = BrushMappingMode.Absolute,
				TileMode = TileMode.Tile,
				Drawing = new GeometryDrawing {
					Brush = new SolidColorBrush(Color.FromRgb(177, 120, 51)),
					Geometry = new GeometryGroup
					{
						Children = new GeometryCollection
						{
							new LineGeometry(new Point(0, 0), new Point(20, 20))
						}
					},
					Pen = new System.Windows.Media.Pen(new SolidColorBrush(Color.FromRgb(225, 215, 189)), 5)
				}
			};

			// lightLines is null when the offset vanished, hence the fallback to an empty list.
			return lines
				.Concat(lightLines ?? new List<Shape>())
				.Concat(extWalls)
				.ToList();
		}

		/// <summary>
		/// Draws each obstacle cell as a black dot of diameter CellSize * factor; all dots share
		/// the one brush.
		/// </summary>
		public List<Shape> GetObstacleCellModel(AreaGrid2D areaGrid2D, double factor, double height)
		{
			var obstacleBrush = new SolidColorBrush();
			obstacleBrush.Color = Colors.Black;

			return areaGrid2D.ObstacleAreaCells.Select(cell =>
			{
				var dotWidth = cell.CellSize * factor;
				var dotHeight = cell.CellSize * factor;
				var elipse = new Ellipse()
				{
					Fill = obstacleBrush,
					Width = dotWidth,
					Height = dotHeight,
					StrokeThickness = 1
				};

				// cell.Point is nullable and .Value throws InvalidOperationException for a cell
				// without a point.
				var canvasPos = _displayCoordinateConverter.ConvertToDisplayCoordinates(
					cell.Point.Value, factor,
					areaGrid2D.NormalizedBoundingBox.Item1, height, 0);

				// SetLeft/SetTop position the top-left corner, so half the size is subtracted to
				// centre the dot: size 20 at centre (100, 50) gives left 90, top 40.
				Canvas.SetLeft(elipse, canvasPos.X - elipse.Width / 2);
				Canvas.SetTop(elipse, canvasPos.Y - elipse.Height / 2);
				return elipse;
			}).Cast<Shape>().ToList();
		}

		/// <summary>
		/// Outlines free cells in black, leaving out cells in NearWallCells or
		/// NearExternalWallCells, which GetNearWallModels and GetNearExternalWallModels draw with
		/// fills.
		/// </summary>
		public List<Shape> GetFreeCellModels(AreaGrid2D areaGrid2D, double factor, double height)
		{
			return areaGrid2D.FreeAreaCells
				.Where(cell => !areaGrid2D.NearWallCells.Contains(cell) &&
				               !areaGrid2D.NearExternalWallCells.Contains(cell))
				.Select(cell =>
				{
					// Each CellBox vertex is converted separately; a WPF Polygon closes itself, so
					// the first vertex need not be repeated.
					var polygon = cell.CellBox;
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, areaGrid2D.NormalizedBoundingBox.Item1, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Stroke = new SolidColorBrush(Colors.Black),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}

		/// <summary>
		/// Near-wall cells get a blue fill with alpha 128, about half opaque, so lines beneath
		/// still show through.
		/// </summary>
		public List<Shape> GetNearWallModels(AreaGrid2D areaGrid2D, double factor, double height)
		{
			return areaGrid2D.NearWallCells
				.Select(cell =>
				{
					var polygon = cell.CellBox;
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, areaGrid2D.NormalizedBoundingBox.Item1, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Fill = new SolidColorBrush(Color.FromArgb(128, 0, 0, 255)),
						Stroke = new SolidColorBrush(Colors.Blue),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}

		/// <summary>
		/// Near-external-wall cells get an opaque fill, so anything drawn earlier at those cells is
		/// hidden.
		/// </summary>
		public List<Shape> GetNearExternalWallModels(AreaGrid2D areaGrid2D, double factor, double height)
		{
			return areaGrid2D.NearExternalWallCells
				.Select(cell =>
				{
					var polygon = cell.CellBox;
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, areaGrid2D.NormalizedBoundingBox.Item1, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Fill = new SolidColorBrush(Colors.Chartreuse),
						Stroke = new SolidColorBrush(Colors.DarkBlue),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}

		/// <summary>
		/// ColdAreaGridCells maps a level to its cells; each level gets its own green shade from
		/// levelColors.
		/// </summary>
		public List<Shape> GetColdAreaModels(AreaGrid2D areaGrid2D, double factor, double height)
		{
			var levelColors = new Dictionary<int, Color>
			{
				{1, Colors.DarkSeaGreen},
				{2, Colors.LightGreen},
				{3, Colors.LimeGreen},
				{4, Colors.MediumSeaGreen},
				{5, Colors.GreenYellow}
			};

			return areaGrid2D.ColdAreaGridCells
				.SelectMany(levelCells =>
				{
					return levelCells.Value.Select(cell =>
					{
						var level = levelCells.Key;
						// Any level without a colour, such as 0 or 7, is drawn with the level-5
						// colour so the dictionary lookup below cannot fail.
						if (!levelColors.ContainsKey(level))
						{
							level = 5;
						}
						var polygon = cell.CellBox;
						return new Polygon() {
								Points = new PointCollection(polygon.Vertices
									.Select(v =>
									{
										var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
											v, factor, areaGrid2D.NormalizedBoundingBox.Item1, height, 0);
										return new Point(pt.X, pt.Y);
									})),
								Fill = new SolidColorBrush(levelColors[level]),
								Stroke = new SolidColorBrush(Colors.DarkBlue),
								StrokeThickness = 2
							};
					});
		}).ToList<Shape>();
	}


	/// <summary>
	/// Near-obstacle cells get a fill with alpha 40 of 255, so they only tint what lies under them.
	/// </summary>
	public List<Shape> GetNearObstaclesModel(AreaGrid2D areaGrid2D, double factor, double height)
		{
			return areaGrid2D.NearObstacleAreaCells
				.Select(cell =>
				{
					var polygon = cell.CellBox;
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, areaGrid2D.NormalizedBoundingBox.Item1, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Fill = new SolidColorBrush(Color.FromArgb(40, 255, 101, 80)),
						Stroke = new SolidColorBrush(Colors.Black),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}

		/// <summary>
		/// Requires EnteringPointCell and its Point to be set. Unlike the cell methods above, the
		/// position goes through GetScaledPoint with the bounding box corner as origin rather than
		/// through the converter.
		/// </summary>
		public List<Shape> GetEnteringPointModel(AreaGrid2D areaGrid2D, double factor, double height)
		{
			var entCell = areaGrid2D.EnteringPointCell;

			var brush = new SolidColorBrush();
			brush.Color = Colors.DarkGreen;

			var dotWidth = entCell.CellSize * factor;
			var dotHeight = entCell.CellSize * factor;
			var elipse = new Ellipse()
			{
				Fill = brush,
				Width = dotWidth,
				Height = dotHeight,
				StrokeThickness = 1
			};

			var canvasPos = GetScaledPoint(entCell.Point.Value, factor,
				areaGrid2D.NormalizedBoundingBox.Item1, height);

			Canvas.SetLeft(elipse, canvasPos.X - elipse.Width / 2);
			Canvas.SetTop(elipse, canvasPos.Y - elipse.Height / 2);
			return new Shape[] {elipse}.ToList();
		}

		/// <summary>
		/// Draws a route over grid cells either as two parallel pipes (isDoubleType) or as one red
		/// line per consecutive pair of cells.
		/// </summary>
		public List<Shape> GetRouteModel(AreaGrid2D areaGrid2D, List<GridCell> route, double factor, double height,
			bool isDoubleType, bool supplyIsOnLeft)
		{
			if (isDoubleType)
			{
				// The two offsets use opposite signs of a fixed distance of 1, so supply and
				// return lie on opposite sides of the route; supplyIsOnLeft swaps which side is
				// which.
				var supplyPoints = _polyline2DOffsetter.OffsetPolyline2D(route, supplyIsOnLeft ? 1 : -1);
				var returnPoints = _polyline2DOffsetter.OffsetPolyline2D(route, supplyIsOnLeft ? -1 : 1);

				//Make return start point so we would know from where to start the red color
				supplyPoints.Add(returnPoints.Last());
				
				// Segments whose endpoints nearly coincide are turned into null and then filtered
				// out, so repeated points add no zero-length geometry. Because the return end was
				// appended above, the last supply segment runs from the supply end to that point.
				var supplyLines = supplyPoints.Pairwise((p1, p2) =>
				{
					if (!p1.DistanceTo(p2).NearlyEquals(0))
					{
						return GetDisplayLineGeometry(factor, areaGrid2D.NormalizedBoundingBox.Item1, height, p1, p2);
					}

					return null;
				}).Where(lg => lg != null).ToList();

				var returnLines = returnPoints.Pairwise((p1, p2) =>
				{
					if (!p1.DistanceTo(p2).NearlyEquals(0))
					{
						return GetDisplayLineGeometry(factor, areaGrid2D.NormalizedBoundingBox.Item1, height, p1, p2);
					}

					return null;
				}).Where(lg => lg != null).ToList();

				// All supply segments go into one PathGeometry so the whole pipe is a single Path
				// with one stroke; the return pipe gets its own Path in aqua.
				var pathGeom = new PathGeometry();
				supplyLines.ForEach(r => pathGeom.AddGeometry(r));
				var supplyPath = new Path()
				{
					Stroke = new SolidColorBrush(Colors.Red),
					StrokeThickness = 5,
					Data = pathGeom
				};

				var returnPathGeom = new PathGeometry();
				returnLines.ForEach(r => returnPathGeom.AddGeometry(r));

				var returnpath = new Path()
				{
					Stroke = new SolidColorBrush(Colors.Aqua),
					StrokeThickness = 5,
					Data = returnPathGeom
				};

				return new List<Shape>()
				{
					supplyPath,
					returnpath
				};
			}

			// Single pipe: n cells give n-1 separate Line shapes, each needing Point.Value to be
			// set.
			return route.Pairwise((p1, p2) =>
				{
					return GetDisplayLine(factor, areaGrid2D.NormalizedBoundingBox.Item1, height, p1.Point.Value,
						p2.Point.Value,
						new SolidColorBrush(Colors.Red));
				})
				.ToList<Shape>();
		}

		/// <summary>
		/// Same outline, contour and external-wall drawing as the AreaGrid2D overload, but with an
		/// explicit originPoint and all points going through the converter, plus hatched outer grid
		/// cells when showExternalArea allows.
		/// </summary>
		public List<Shape> GetRoomModel(AutoRouterRoom room, double factor, Point2D originPoint, double height, double distanceFromWall,
			List<ExternalWall> externalWalls, TravelingSalesManGrid2D grid, bool showExternalArea)
		{
			var wallThickness = externalWalls != null && externalWalls.Any() ? 3 : 5;

			var offsetVal = -distanceFromWall;
			// Shared by the outline and the contour so both use the same conversion; thickness and
			// brush vary per call.
			Func<Point2<double>, Point2<double>, int, Brush, Shape> lineFunc = (p1, p2, wt, stroke) =>
			{
				var pt1 = _displayCoordinateConverter.ConvertToDisplayCoordinates(p1.ToPoint2D(), factor, originPoint, height, 0);
				var pt2 = _displayCoordinateConverter.ConvertToDisplayCoordinates(p2.ToPoint2D(), factor, originPoint, height, 0);

				return new Line
				{
					X1 = pt1.X,
					Y1 = pt1.Y,
					X2 = pt2.X,
					Y2 = pt2.Y,
					StrokeThickness = wt,
					Stroke = stroke
				};
			};

			var lines = room.AreaPoints.Concat(new []{room.AreaPoints.First()})
				.Pairwise((p1, p2) => lineFunc(p1, p2, wallThickness, Brushes.Blue))
				.ToList();

			// Same inward offset as the other overload, with coordinates truncated to int; the
			// result is converted back to Point2<double> so lineFunc can take it.
			var offsettedPoints = Clipper.OffsetPolygons(new List<List<IntPoint>>
				{
					room.AreaPoints.Select(pt => new IntPoint((int) pt.X,
							(int) pt.Y))
						.ToList()
				}, offsetVal)
				.FirstOrDefault()
				?.Select(intPt => new Point2<double>(intPt.X, intPt.Y))
				.ToList();

			// Closes the contour ring; skipped when the offset produced no polygon.
			offsettedPoints?.Add(offsettedPoints.First());

			var lightLines = offsettedPoints
				?.Pairwise((p1, p2) => lineFunc(p1, p2, 1, Brushes.LightBlue))
				.ToList();

			// Draws the InnerLine of each external wall at thickness 8; a null list becomes empty.
			var extWalls = externalWalls?.Select(ew =>
				{
					var startPoint = _displayCoordinateConverter.ConvertToDisplayCoordinates(
						ew.InnerLine.StartPoint, factor, originPoint, height, 0);
					var endPoint = _displayCoordinateConverter.ConvertToDisplayCoordinates(
						ew.InnerLine.EndPoint, factor, originPoint, height, 0);
					return new Line
					{
						X1 = startPoint.X,
						Y1 = startPoint.Y,
						X2 = endPoint.X,
						Y2 = endPoint.Y,
						StrokeThickness = 8,
						Stroke = Brushes.Blue
					};
				})
				.ToList<Shape>() ?? new List<Shape>();

			// A 20 by 20 tile in absolute units holding one diagonal stroke of width 5;
			// TileMode.Tile repeats it to give a hatch pattern for the outer cells.
			var brickBrush = new DrawingBrush
			{
				Viewport = new Rect(0, 0, 20, 20),
				ViewportUnits = BrushMappingMode.Absolute,
				Viewbox = new Rect(0, 0, 20, 20),
				ViewboxUnits = BrushMappingMode.Absolute,
				TileMode = TileMode.Tile,
				Drawing = new GeometryDrawing
				{
					Brush = new SolidColorBrush(Color.FromRgb(177, 120, 51)),
					Geometry = new GeometryGroup
					{
						Children = new GeometryCollection
						{
							new LineGeometry(new Point(0, 0), new Point(20, 20))
						}
					},
					Pen = new System.Windows.Media.Pen(new SolidColorBrush(Color.FromRgb(225, 215, 189)), 5)
				}
			};

			var tilesList = new List<Shape>();
			// The && order matters: externalWalls is null-checked before Any, and grid is only
			// touched once the earlier conditions hold. If any condition fails, tilesList stays
			// empty.
			if (showExternalArea && externalWalls != null && externalWalls.Any() && grid.InnerCells.Any())
			{
				// Each outer cell becomes a polygon from GetCellPolygon, filled with the hatch
				// brush and drawn without a stroke.
				tilesList = grid.OuterCells.Select(cell =>
				{
					var tilePoly = grid.GetCellPolygon(cell);
					return new Polygon()
					{
						Points = new PointCollection(tilePoly.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, originPoint, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Fill = brickBrush
					};
				}).ToList<Shape>();
			}

			// Hatched tiles come last, so when added in order they render above the walls and
			// contour.
			return lines
				.Concat(lightLines ?? new List<Shape>())
				.Concat(extWalls)
				.Concat(tilesList)
				.ToList();
		}

		/// <summary>
		/// Draws black dots of diameter pipeDistance * factor at grid cell positions; unlike
		/// GetObstaclesModel the position comes from the grid cell via GetScaledCellPoint and
		/// honours offset.
		/// </summary>
		public List<Shape> GetObstacleCellModel(List<Int2> obstacles, double factor, Canvas canvas, double pipeDistance,
			double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint, double offset)
		{
			var obstacleBrush = new SolidColorBrush();
			obstacleBrush.Color = Colors.Black;

			var dotWidth = pipeDistance * factor;
			var dotHeight = pipeDistance * factor;
			return obstacles.Select(cell =>
			{
				var elipse = new Ellipse()
				{
					Fill = obstacleBrush,
					Width = dotWidth,
					Height = dotHeight,
					StrokeThickness = 1
				};

				
				
				var canvasPos = GetScaledCellPoint(cell, factor, height, pipeDistance, distanceFromWall, grid,
					originPoint, offset);

				Canvas.SetLeft(elipse, canvasPos.X - elipse.Width / 2);
				Canvas.SetTop(elipse, canvasPos.Y - elipse.Height / 2);
				return elipse;
			}).Cast<Shape>().ToList();
		}

		/// <summary>
		/// Draws obstacle objects at their own Position, scaled with GetScaledPoint rather than the
		/// converter.
		/// </summary>
		public List<Shape> GetObstaclesModel(List<Obstacle> obstacles, double factor, Canvas canvas, double pipeDistance,
			Point2D originPoint, double height, TravelingSalesManGrid2D grid)
		{
			var obstacleBrush = new SolidColorBrush();
			obstacleBrush.Color = Colors.Black;

			var dotWidth = pipeDistance * factor;
			var dotHeight = pipeDistance * factor;
			return obstacles.Select(o =>
			{
				var elipse = new Ellipse()
				{
					Fill = obstacleBrush,
					Width = dotWidth,
					Height = dotHeight,
					StrokeThickness = 1
				};

				var canvasPos = GetScaledPoint(new Point2D(o.Position.X, o.Position.Y), factor, originPoint, height);

				Canvas.SetLeft(elipse, canvasPos.X - elipse.Width / 2);
				Canvas.SetTop(elipse, canvasPos.Y - elipse.Height / 2);
				return elipse;
			}).Cast<Shape>().ToList();
		}

		/// <summary>
		/// The grid maps the cell index to a world point, and the converter then applies factor,
		/// origin, height and offset.
		/// </summary>
		private Point2D GetScaledCellPoint(Int2 cell, double factor, double height, double pipeDistance,
			double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint, double offset)
		{
			var absPt = grid.GetAbsolutePoint(cell);
			return _displayCoordinateConverter.ConvertToDisplayCoordinates(absPt, factor, originPoint, height, offset);
		}

		/// <summary>
		/// Subtracts the origin, scales, and flips Y because canvas Y grows downward: origin (100,
		/// 200), point (110, 230), factor 2, height 500 gives (20, 440).
		/// </summary>
		private Point2D GetScaledPoint(Point2D point, double factor, Point2D originPoint, double height)
		{
			return new Point2D(
				(point.X - originPoint.X) * factor,
				height - (point.Y - originPoint.Y) * factor);
		}

		/// <summary>
		/// Splits a solved route by IsSupply into a red supply path and an aqua return path. Where
		/// keeps route order, so supply points separated by return points are still joined
		/// directly.
		/// </summary>
		public List<Shape> GetRouteModel(List<SolutionPoint> route, double factor, Point2D originPoint, double height,
			bool isReturnOutsideRoom = false)
		{
			var supplyLines = route.Where(sp => sp.IsSupply).Pairwise((p1, p2) =>
			{
				if (!p1.Point2D.DistanceTo(p2.Point2D).NearlyEquals(0))
				{
					return GetDisplayLineGeometry(factor, originPoint, height, p1.Point2D, p2.Point2D);
				}

				return null;
			}).Where(lg => lg != null).ToList();

			var path = new Path();
			var supplyPathGeom = new PathGeometry();
			supplyLines.ForEach(r => supplyPathGeom.AddGeometry(r));
			path.Stroke = new SolidColorBrush(Colors.Red);
			path.StrokeThickness = 5;
			path.Data = supplyPathGeom;

			var returnLines = route.Where(sp => !sp.IsSupply).Pairwise((p1, p2) =>
			{
				if (!p1.Point2D.DistanceTo(p2.Point2D).NearlyEquals(0))
				{
					return GetDisplayLineGeometry(factor, originPoint, height, p1.Point2D, p2.Point2D);
				}

				return null;
			}).Where(lg => lg != null).ToList();

			//Add connecting return line
			if (returnLines.Any())
			{
				// Only the first supply-to-return step in the route is used, and it is added to
				// the red path so the supply colour reaches where the return starts.
				var supIntermediateLine = route.Pairwise((sp1, sp2) =>
					{
						if (sp1.IsSupply && !sp2.IsSupply)
						{
							if (!sp1.Point2D.DistanceTo(sp2.Point2D).NearlyEquals(0))
							{
								return GetDisplayLineGeometry(factor, originPoint, height, sp1.Point2D, sp2.Point2D);
							}
						}

						return null;
					})
					.FirstOrDefault(lg => lg != null);
				// A nearly zero-length transition yields null here and no connector is added.
				if(supIntermediateLine != null)
					supplyPathGeom.AddGeometry(supIntermediateLine);

				var returnPath = new Path();
				var returnPathGeom = new PathGeometry();
				returnLines.ForEach(r => returnPathGeom.AddGeometry(r));

				returnPath.Stroke = new SolidColorBrush(Colors.Aqua);
				returnPath.StrokeThickness = 5;
				returnPath.Data = returnPathGeom;

				return new List<Shape>()
				{
					path,
					returnPath
				};
			}

			// Reached when there are no return segments, e.g. a route with only one non-supply
			// point, since Pairwise over one element yields nothing; then no connector is drawn
			// either.
			return new List<Shape>() { path };
		}

		/// <summary>
		/// Returns at most one path per call: in double mode isSupply picks which side is drawn, so
		/// both pipes need two calls with isSupply flipped.
		/// </summary>
		public List<Shape> GetRouteModel(List<Point2D> route, double factor, Point2D originPoint, double height, bool isDoubleType,
			double pipeDistance, bool isSupply, bool isReturnOutsideRoom, bool supplyIsOnLeft)
		{
			if (isDoubleType)
			{
				// A quarter of pipeDistance to each side, so with pipeDistance 20 the pipes sit 5
				// units either side of the route, 10 apart.
				var offsetDistance = supplyIsOnLeft ? pipeDistance / 4 : -pipeDistance / 4;
				var supplyPoints = _polyline2DOffsetter.OffsetPolyline2D(route, offsetDistance);

				var returnDistance = supplyIsOnLeft ? -pipeDistance / 4 : pipeDistance / 4;
				var returnPoints = _polyline2DOffsetter.OffsetPolyline2D(route, returnDistance);

				//Make return start point so we would know from where to start the red color
				supplyPoints.Add(returnPoints.Last());

				var supplyLines = supplyPoints.Pairwise((p1, p2) =>
				{
					if (!p1.DistanceTo(p2).NearlyEquals(0))
					{
						return GetDisplayLineGeometry(factor, originPoint, height, p1, p2);
					}

					return null;
				}).Where(lg => lg != null).ToList();

				var returnLines = returnPoints.Pairwise((p1, p2) =>
				{
					if (!p1.DistanceTo(p2).NearlyEquals(0))
					{
						return GetDisplayLineGeometry(factor, originPoint, height, p1, p2);
					}

					return null;
				}).Where(lg => lg != null).ToList();

				var path = new Path();
				var pathGeom = new PathGeometry();

				// Both line lists are built, but only the one chosen by isSupply goes into the
				// path, which is red for supply and aqua for return.
				if (isSupply)
				{
					supplyLines.ForEach(r => pathGeom.AddGeometry(r));
				}
				else
				{
					returnLines.ForEach(r => pathGeom.AddGeometry(r));
				}

				path.Stroke = new SolidColorBrush(isSupply ? Colors.Red : Colors.Aqua);
				path.StrokeThickness = 5;
				path.Data = pathGeom;
				return new List<Shape>()
				{
					path
				};
			}

			// Checked only for single routes; the unshifted route is drawn as one lawn green path
			// with zero-length segments dropped.
			if (isReturnOutsideRoom)
			{
				var returnLines = route.Pairwise((p1, p2) =>
				{
					if (!p1.DistanceTo(p2).NearlyEquals(0))
					{
						return GetDisplayLineGeometry(factor, originPoint, height, p1, p2);
					}

					return null;
				}).Where(lg => lg != null).ToList();

				var path = new Path();
				var pathGeom = new PathGeometry();
				returnLines.ForEach(r => pathGeom.AddGeometry(r));

				path.Stroke = new SolidColorBrush(Colors.LawnGreen);
				path.StrokeThickness = 5;
				path.Data = pathGeom;
				return new List<Shape>()
				{
					path
				};
			}

			var lines = route.Pairwise((p1, p2) =>
				{
					return GetDisplayLine(factor, originPoint, height, p1, p2,
						new SolidColorBrush(Colors.Red));
				})
				.ToList<Shape>();

			// A single non-return route gives red lines only for supply; for return this overload
			// yields an empty list.
			if (!isSupply)
			{
				return new List<Shape>();
			}

			return lines;
		}

		/// <summary>
		/// Offsets each segment with square joins and flattens every resulting polygon into one
		/// point list, in Clipper's output order and integer coordinates.
		/// </summary>
		private List<Point2D> GetOffsetedRoute(List<List<IntPoint>> routeSegments, double distance)
		{
			return Clipper.OffsetPolygons(routeSegments, distance, JoinType.jtSquare)
				.SelectMany(segment =>
					segment.Select(pt => new Point2D(pt.X, pt.Y)))
				.ToList();
		}


		/// <summary>
		/// Builds a standalone 5-pixel Line in the given brush; used for single-pipe routes where
		/// each segment is its own shape.
		/// </summary>
		private Line GetDisplayLine(double factor, Point2D originPoint, double height, Point2D p1, Point2D p2,
			SolidColorBrush brush)
		{
			var p1Pos = GetScaledPoint(p1, factor, originPoint, height);
			var p2Pos = GetScaledPoint(p2, factor, originPoint, height);
			return new Line
			{
				X1 = p1Pos.X,
				Y1 = p1Pos.Y,
				X2 = p2Pos.X,
				Y2 = p2Pos.Y,
				StrokeThickness = 5,
				Stroke = brush
			};
		}

		/// <summary>
		/// Returns bare geometry with no stroke, so callers can merge many segments into one
		/// PathGeometry whose Path supplies colour and thickness.
		/// </summary>
		private LineGeometry GetDisplayLineGeometry(double factor, Point2D originPoint, double height, Point2D p1,
			Point2D p2)
		{
			var p1Pos = GetScaledPoint(p1, factor, originPoint, height);
			var p2Pos = GetScaledPoint(p2, factor, originPoint, height);
			return new LineGeometry()
			{
				StartPoint = new Point(p1Pos.X, p1Pos.Y),
				EndPoint = new Point(p2Pos.X, p2Pos.Y)
			};
		}

		/// <summary>
		/// Green dot of diameter pipeDistance * factor centred on the start point.
		/// </summary>
		public List<Shape> GetStartPointModel(Point2D startPoint, double factor, double pipeDistance,
			Point2D originPoint, double height)
		{
			var brush = new SolidColorBrush();
			brush.Color = Colors.Green;

			var dotWidth = pipeDistance * factor;
			var dotHeight = pipeDistance * factor;
			var elipse = new Ellipse()
			{
				Fill = brush,
				Width = dotWidth,
				Height = dotHeight,
				StrokeThickness = 1
			};

			var canvasPos = GetScaledPoint(startPoint, factor, originPoint, height);

			Canvas.SetLeft(elipse, canvasPos.X - elipse.Width / 2);
			Canvas.SetTop(elipse, canvasPos.Y - elipse.Height / 2);
			return new Shape[] {elipse}.ToList();
		}

		/// <summary>
		/// Same sizing and centring as GetStartPointModel but in dark olive green at the given
		/// point.
		/// </summary>
		public List<Shape> GetEnteringPointModel(Point2D returnPoint, double factor, double pipeDistance,
			Point2D originPoint, double height)
		{
			var brush = new SolidColorBrush();
			brush.Color = Colors.DarkOliveGreen;

			var dotWidth = pipeDistance * factor;
			var dotHeight = pipeDistance * factor;
			var elipse = new Ellipse()
			{
				Fill = brush,
				Width = dotWidth,
				Height = dotHeight,
				StrokeThickness = 1
			};

			var canvasPos = GetScaledPoint(returnPoint, factor, originPoint, height);

			Canvas.SetLeft(elipse, canvasPos.X - elipse.Width / 2);
			Canvas.SetTop(elipse, canvasPos.Y - elipse.Height / 2);
			return new Shape[] {elipse}.ToList();
		}

		/// <summary>
		/// Near-wall cells that are neither outer cells nor obstacle cells, drawn with a
		/// half-transparent blue fill; the only cell-polygon method here that passes offset to the
		/// converter.
		/// </summary>
		public List<Shape> GetNearWallModels(List<Int2> obstacles, double factor, Canvas canvas, double pipeDistance,
			double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint, double offset)
		{
			return grid.CellsNearWalls.Where(cell =>
				{
					return !grid.OuterCells.Contains(cell) && !grid.CellsWithObstacles.Contains(cell);
				})
				.Select(cell =>
				{
					var polygon = grid.GetCellPolygon(cell);
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, originPoint, height, offset);
								return new Point(pt.X, pt.Y);
							})),
						Fill = new SolidColorBrush(Color.FromArgb(128, 0, 0, 255)),
						Stroke = new SolidColorBrush(Colors.Blue),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}

		public List<Shape> GetExtendedExternalWallAreaModels(Dictionary<int, List<Int2>> levelCells, double factor, Canvas canvas, double pipeDistance,
			double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint)
		{
			// Color is a struct, so A is changed on a local copy and a new pair is built; every
			// shade ends up with alpha 125.
			var levelColors = new Dictionary<int, Color>
			{
				{1, Colors.DarkSeaGreen},
				{2, Colors.LightGreen},
				{3, Colors.LimeGreen},
				{4, Colors.MediumSeaGreen},
				{5, Colors.GreenYellow}
			}.Select(kvp =>
			{
				var color = kvp.Value;
				color.A = 125;
				return new KeyValuePair<int, Color>(kvp.Key, color);
			}).ToDictionary();

			// Cells holding an obstacle are skipped. Levels above 5 use the level-5 colour, but
			// levels below 1 have no entry, so indexing levelColors would throw
			// KeyNotFoundException for them.
			return levelCells.SelectMany(i =>
				{
					return i.Value
						.Where(cell =>
						{
							return !grid.HasObstacle(cell);
						})
						.Select(cell =>
						{
							var level = i.Key;
							if (level > 5)
							{
								level = 5;
							}
							var polygon = grid.GetCellPolygon(cell);
							return new Polygon()
							{
								Points = new PointCollection(polygon.Vertices
									.Select(v =>
									{
										var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
											v, factor, originPoint, height, 0);
										return new Point(pt.X, pt.Y);
									})),
								Fill = new SolidColorBrush(levelColors[level]),
								Stroke = new SolidColorBrush(Colors.DarkBlue),
								StrokeThickness = 2
							};
						});
				})
				.Cast<Shape>()
				.ToList();
		}

		/// <summary>
		/// Outlines available cells in black that are not outer, obstacle or near-wall cells, with
		/// no fill.
		/// </summary>
		public List<Shape> GetEmptyCellModels(List<Int2> obstacles, double factor, Canvas canvas, double pipeDistance,
			double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint)
		{
			return grid.GetAvailableCells()
				.Where(cell =>
				{
					return !grid.OuterCells.Contains(cell) &&
					       !grid.CellsWithObstacles.Contains(cell) &&
					       !grid.CellsNearWalls.Contains(cell);
				})
				.Select(cell =>
				{
					var polygon = grid.GetCellPolygon(cell);
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, originPoint, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Stroke = new SolidColorBrush(Colors.Black),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}

		/// <summary>
		/// Aqua dots at half the pipe-distance diameter: pipeDistance 20 and factor 2 give 20-pixel
		/// dots.
		/// </summary>
		public List<Shape> GetCountedTurnPointModels(List<Point2D> turnPoints, double factor, Canvas canvas, double pipeDistance,
			double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint)
		{
			var brush = new SolidColorBrush();
			brush.Color = Colors.Aqua;
			return turnPoints.Select(pt =>
			{
				var dotWidth = pipeDistance * factor * 0.5;
				var dotHeight = pipeDistance * factor * 0.5;
				var elipse = new Ellipse()
				{
					Fill = brush,
					Width = dotWidth,
					Height = dotHeight,
					StrokeThickness = 1
				};

				var canvasPos = _displayCoordinateConverter.ConvertToDisplayCoordinates(
					pt, factor, originPoint, height, 0);

				Canvas.SetLeft(elipse, canvasPos.X - elipse.Width / 2);
				Canvas.SetTop(elipse, canvasPos.Y - elipse.Height / 2);
				return elipse;
			}).Cast<Shape>().ToList();
		}

		/// <summary>
		/// The rectangles are already world-space polygons, so only their vertices are converted
		/// and outlined in cornflower blue.
		/// </summary>
		public List<Shape> GetBalancedUncoveredCellRectangleModels(List<Polygon2D> balancedUncoveredCellRectangles, double factor,
			Canvas canvas, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid,
			Point2D originPoint)
		{
			return balancedUncoveredCellRectangles
				.Select(polygon =>
				{
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, originPoint, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Stroke = new SolidColorBrush(Colors.CornflowerBlue),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}

		/// <summary>
		/// Near-external-wall cells without an obstacle get an opaque fill; unlike
		/// GetNearWallModels, outer cells are not excluded here.
		/// </summary>
		public List<Shape> GetNearExternalWallModels(List<Int2> obstacles, double factor, Canvas canvas, double pipeDistance, double height, double distanceFromWall, TravelingSalesManGrid2D grid, Point2D originPoint)
		{
			return grid.CellsNearExternalWalls
				.Where(cell =>
				{
					return !grid.HasObstacle(cell);
				})
				.Select(cell =>
				{
					var polygon = grid.GetCellPolygon(cell);
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, originPoint, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Fill = new SolidColorBrush(Colors.Chartreuse),
						Stroke = new SolidColorBrush(Colors.DarkBlue),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}


		/// <summary>
		/// Near-obstacle cells that are neither outer nor obstacle cells, tinted with the faint
		/// alpha-40 fill; the obstacles list itself is not read.
		/// </summary>
		public List<Shape> GetNearObstaclesModel(List<Obstacle> obstacles, double factor, Canvas canvas,
			double pipeDistance, Point2D originPoint, double height, TravelingSalesManGrid2D grid)
		{
			return grid.CellsNearObstacles
				.Where(cell =>
				{
					return !grid.OuterCells.Contains(cell) && !grid.CellsWithObstacles.Contains(cell);
				})
				.Select(cell =>
				{
					var polygon = grid.GetCellPolygon(cell);
					return new Polygon()
					{
						Points = new PointCollection(polygon.Vertices
							.Select(v =>
							{
								var pt = _displayCoordinateConverter.ConvertToDisplayCoordinates(
									v, factor, originPoint, height, 0);
								return new Point(pt.X, pt.Y);
							})),
						Fill = new SolidColorBrush(Color.FromArgb(40, 255, 101, 80)),
						Stroke = new SolidColorBrush(Colors.Black),
						StrokeThickness = 2
					};
				})
				.Cast<Shape>()
				.ToList();
		}
	}
}
