/*
 * Represents one square grid cell centred on an optional point, with its neighbours stored by
 * compass angle. Initialize seeds NeighborCells with eight angle keys, 0 to 315 in 45-degree
 * steps, each holding null until a list is assigned. The four- and eight-direction getters read
 * those keys once and cache the result in hash sets. CellBox is the axis-aligned square of side
 * CellSize around Point, and UpdateCellBox rebuilds it after Point or CellSize change. The copy
 * constructor duplicates the scalar state but shares the NeighborCells lists and the neighbouring
 * cell objects with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Spatial.Euclidean;
using SyveRia.Models.Geometry;

namespace SyveRia.Models.Grid
{
	[System.Diagnostics.DebuggerDisplay("Index=({Index.X}, {Index.Y}), Point.HasValue={Point.HasValue} Point=({Point.Value.X}, {Point.Value.Y}), CellSize={CellSize}")]
	public class GridCell
	{
		/// <summary>
		/// Keys are angles in degrees; a null value means no list has been assigned for that
		/// direction, and the getters below skip it.
		/// </summary>
		public Dictionary<double, List<GridCell>> NeighborCells { get; set; } = new Dictionary<double, List<GridCell>>();
		public List<GridCell> RadiusNeighborCells { get; set; } = new List<GridCell>();

		/// <summary>
		/// The eight-direction getter reads keys 45 apart, so a count whose keys miss any multiple
		/// of 45 makes its lookups throw KeyNotFoundException.
		/// </summary>
		private static readonly int max_num_neighbors = 8;
		public Point2D? Point { get; set; }
		public Int2 Index { get; set; }
	    public double CellSize { get; set; }

		public double CoverArea { get; set; }
		public Polygon2D CellBox { get; set; }
		public bool IsInColdArea { get; set; }

		public bool IsConnectionCell { get; set; }

		/// <summary>
		/// Stays -1 until an id is assigned; the copy constructor carries it over.
		/// </summary>
		public int CellObjectID { get; set; } = -1;

		/// <summary>
		/// Lazy caches filled on the first call to the matching getter and never rebuilt, so
		/// neighbours assigned afterwards are not reflected in them.
		/// </summary>
		private HashSet<GridCell> _fourDirectionNeighborCells;
		private HashSet<GridCell> _eightDirectionNeighborCells;

		/// <summary>
		/// this is used whenever we want to clone the whole grid by using list.
		/// </summary>
		/// <param name="other"></param>
		public GridCell(GridCell other)
		{
			this.Point = other.Point;
			this.Index = other.Index;
			this.CellSize = other.CellSize;
			this.CoverArea = other.CoverArea;
			CellBox = other.CellBox;
			this.IsInColdArea = other.IsInColdArea;
			this.IsConnectionCell = other.IsConnectionCell;
			this.CellObjectID = other.CellObjectID;
			Initialize();
			// Each value is the same list object as in the source cell, so later edits to such a
			// list are seen by both cells.
			foreach (var nei in other.NeighborCells)
			{
				// This is needed since we initialize neighborcells with max_number
				if (this.NeighborCells.ContainsKey(nei.Key))
					this.NeighborCells[nei.Key] = nei.Value;
				else
					this.NeighborCells.Add(nei.Key, nei.Value);
			}

			// The new sets hold the same cell objects, and a null source cache stays null so it is
			// built lazily later.
			if (other._fourDirectionNeighborCells != null)
				_fourDirectionNeighborCells = other._fourDirectionNeighborCells.ToList().ToHashSet();

			if (other._eightDirectionNeighborCells != null)
				_eightDirectionNeighborCells = other._eightDirectionNeighborCells.ToList().ToHashSet();

			if (other.RadiusNeighborCells != null)
				RadiusNeighborCells = other.RadiusNeighborCells.ToList();
		}

		public GridCell(Point2D point, double cellSize)
		{
			Point = new Point2D(point.X, point.Y);
			// This constructor takes no grid position, so Index is always (0, 0) here.
			Index = new Int2(0, 0);
			CellSize = cellSize;
			// Must run after CellSize is assigned, because the box reads both Point and CellSize.
			CellBox = CalculateCellBoxArea();
			Initialize();
		}

		private void Initialize()
		{

			for (int i = 0; i < max_num_neighbors; i++)
			{
				NeighborCells.Add(i * (360 / max_num_neighbors), null);
			}
		}

		/// <summary>
		/// Maps an angle to the nearest stored key around the circle, e.g. -50 becomes 310 and then
		/// 315, and 350 maps to 0 (10 away across 360), not 315.
		/// </summary>
		public double GetClosestKeyNeighborTo(double angle)
		{
			if (angle < 0)
				angle = angle + 360;
			// Because OrderBy is stable, equally near keys, such as 0 and 45 for an angle of 22.5,
			// resolve to whichever key the dictionary enumerates first.
			return NeighborCells.OrderBy(_elem => Math.Min(Math.Abs(_elem.Key - angle), 360 - Math.Abs(_elem.Key - angle))).First().Key;
		}

		public void UpdateCellBox()
		{
			CellBox = CalculateCellBoxArea();
		}

		public Polygon2D CalculateCellBoxArea()
		{
			// Vertices run counter-clockwise from the lower-left corner; e.g. Point (10, 10) with
			// CellSize 2 gives (9, 9), (11, 9), (11, 11), (9, 11). Point must have a value, or
			// .Value throws.
			return new Polygon2D(new List<Point2D>()
			{
				new Point2D(this.Point.Value.X - CellSize / 2, this.Point.Value.Y- CellSize / 2),
				new Point2D(this.Point.Value.X + CellSize / 2, this.Point.Value.Y -CellSize / 2),
				new Point2D(this.Point.Value.X + CellSize / 2, this.Point.Value.Y +  CellSize/2),
				new Point2D(this.Point.Value.X - CellSize / 2, this.Point.Value.Y +  CellSize / 2)
			});
		}

		public Point2D GetMidPoint()
		{
			double mid_x = 0.0, mid_y = 0.0;
			foreach (var pt in this.CellBox.Vertices)
			{
				// Divides each vertex by the count before summing; for the square box this returns
				// Point, e.g. (9 + 11 + 11 + 9) / 4 = 10.
				mid_x += pt.X / CellBox.VertexCount;
				mid_y += pt.Y / CellBox.VertexCount;
			}
			return new Point2D(mid_x, mid_y);
		}

		public List<GridCell> GetAllFourDirectionNeighborCells()
		{
			double x = Point.Value.X;
			double y = Point.Value.Y;
			double cell_size = CellSize;
			// Creates new detached cells one CellSize away in +X, +Y, -X and -Y; they are not the
			// stored neighbours and each has Index (0, 0).
			return new List<GridCell>()
			{
				new GridCell(new Point2D(x + cell_size, y), cell_size),
				new GridCell(new Point2D(x, y + cell_size), cell_size),
				new GridCell(new Point2D(x - cell_size, y), cell_size),
				new GridCell(new Point2D(x, y - cell_size), cell_size)
			};
		}

		public HashSet<GridCell> GetFourDirectionNeighborCells()
		{
			if (_fourDirectionNeighborCells != null)
				return _fourDirectionNeighborCells;

			_fourDirectionNeighborCells = new HashSet<GridCell>(4);
			for (int i = 0; i < 4; i++)
			{
				// Keys 0, 90, 180 and 270 are the axis directions; null lists are skipped, and the
				// set collapses repeated cells.
				var cells = NeighborCells[(i * 90)];
				cells?.ForEach(_cell =>
				{
					_fourDirectionNeighborCells.Add(_cell);
				});
			}

			return _fourDirectionNeighborCells;
		}

		public HashSet<GridCell> GetEightDirectionNeighborCells()
		{
			if (_eightDirectionNeighborCells != null)
				return _eightDirectionNeighborCells;
			_eightDirectionNeighborCells = new HashSet<GridCell>(8);
			for (int i = 0; i < 8; i++)
			{
				// Same approach over all eight 45-degree keys, with a cache kept separate from the
				// four-direction one.
				var cells = NeighborCells[(i * 45)];
				cells?.ForEach(_cell =>
				{
					_eightDirectionNeighborCells.Add(_cell);
				});
			}

			return _eightDirectionNeighborCells;
		}
	}
}
