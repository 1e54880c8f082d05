/*
 * Converts a physical size into cell counts per axis, rejecting zero or missing inputs and using
 * one layer for 2D grids.
 */
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using System;
using System.Linq;

namespace SyveRia.Services
{
	public class GridDimensionCalculator : IGridDimensionCalculator
	{
		public (int gridWidth, int gridDepth, int gridHeight) GetGridDimensions(double gridLength, Point3<double> size, bool is2D)
		{
			if (gridLength == 0 || size == null || new double[] { size.X, size.Y }.Any(dim => dim == 0) || (!is2D && size.Z == 0))
			{
                throw new ArgumentException();
			}

			// Ceiling counts a partial cell as a whole one: X of 10.5 with a grid length of 1.0
			// gives 11.
			int gridWidth = (int)(Math.Ceiling(size.X / gridLength));
			int gridDepth = (int)(Math.Ceiling(size.Y / gridLength));
			int gridHeight = is2D ? 1 : (int)(Math.Ceiling(size.Z / gridLength));

			return (gridWidth, gridDepth, gridHeight);
		}
	}
}
