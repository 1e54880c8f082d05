/*
 * Builds the search grid for a space and locates the route's start and end cells in it. The cell
 * length is the larger horizontal extent divided by GridSize, rounded. Cell counts on each axis
 * are the extent divided by that length, and each count is at least 1. In 2D mode a single Z layer
 * is used. Every cell is then filled with its own index. The start index is found by rounding its
 * offset from LeftBottomPoint, while end indices use the grid's own lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Extensions;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using SyveRia.Models.SpaceAxis;

namespace SyveRia.Services
{
    public class DynamicGridBuilder : IDynamicGridBuilder
    {
        private readonly IReferencePathCutterService _referencePathCutter;
        private readonly IFollowerPathGridChecker _followerPathGridChecker;
        private readonly IReferencePathObstacleMaker _referencePathObstacleMaker;

        public DynamicGridBuilder(IReferencePathCutterService referencePathCutter, IFollowerPathGridChecker followerPathGridChecker, IReferencePathObstacleMaker referencePathObstacleMaker)
        {
            _referencePathCutter = referencePathCutter;
            _followerPathGridChecker = followerPathGridChecker;
            _referencePathObstacleMaker = referencePathObstacleMaker;
        }

        public (DynamicGrid dynamicGrid, GridIndex startPtGridPos, List<GridIndex> endPtGridPositions) CreateDynamicGrid(AutoRouterSpace space, Point3<double> start, IEnumerable<Point3<double>> endPoints, McRoutingOptions options)
        {
            try
            {
                var maxDim = Math.Max(space.Size.X, space.Size.Y);
                // For example, Size 10000 by 5000 with GridSize 100 gives a cell length of 100 and
                // a grid of 100 by 50.
                var gridSpace = Math.Round(maxDim / space.GridSize, 0);
                var gridSizeX = Math.Max(1, (int)Math.Round(space.Size.X / gridSpace, 0));
                var gridSizeY = Math.Max(1, (int)Math.Round(space.Size.Y / gridSpace, 0));
                var gridSizeZ = options.Use2D ? 1 : (int)Math.Round(space.Size.Z / gridSpace, 0);
                gridSizeZ = Math.Max(1, gridSizeZ);
                // Math.Round rounds midpoints to even. For example, start (250, 149, 0) from
                // origin (0,0,0) with cell 100 gives index (2, 1, 0).
                var startPtGridPos = GetGridPositionFromAbsolute(start, space.LeftBottomPoint, gridSpace);
                var grid = new DynamicGrid(gridSizeX, gridSizeY, gridSizeZ, new GridIndex(0, 0, 0), space.LeftBottomPoint, gridSpace);
                var endPtGridPositions = endPoints.Select(pos => grid.GetNodeAtAbsolutePosition(pos)).ToList();

                // Visits all X*Y*Z cells once, so the build time grows with the grid volume.
                for (var x = 0; x < gridSizeX; x++)
                {
                    for (var y = 0; y < gridSizeY; y++)
                    {
                        for (var z = 0; z < gridSizeZ; z++)
                        {
                            var currPos = new GridIndex(x, y, z);
                            grid.SetNodeAtPos(x, y, z, currPos);
                        }
                    }
                }

                return (grid, startPtGridPos, endPtGridPositions);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps a follow position to its percentage option divided by 100. Left, Right and Sides
        /// share the sides percentage. None, or any flag combination not listed, throws.
        /// </summary>
        private double GetFollowPathFactor(FollowPathPosition positionType, McRoutingOptions options)
        {
            switch (positionType)
            {
                case FollowPathPosition.Left:
                case FollowPathPosition.Right:
                case FollowPathPosition.Sides:
                    return options.FollowSidesFactorPercentage / 100;
                case FollowPathPosition.Up:
                    return options.FollowUpFactorPercentage / 100;
                case FollowPathPosition.Down:
                    return options.FollowDownFactorPercentage / 100;
                case FollowPathPosition.Center:
                    return options.FollowCenterFactorPercentage / 100;
                default:
                    throw new NotSupportedException($"Not supported position type {positionType}");
            }
        }

        private GridIndex GetGridPositionFromAbsolute(Point3<double> absolutePosition, Point3<double> referencePoint, double gridLength)
        {
            var relativePosition = GetRelativePosition(absolutePosition, referencePoint);
            return GetGridPosition(relativePosition, gridLength);
        }

        /// <summary>
        /// Each axis is divided and rounded on its own, with midpoints going to the even integer.
        /// </summary>
        private GridIndex GetGridPosition(Point3<double> relativePosition, double gridLength)
        {
            return new GridIndex(
                (int)Math.Round(relativePosition.X / gridLength, 0),
                (int)Math.Round(relativePosition.Y / gridLength, 0),
                (int)Math.Round(relativePosition.Z / gridLength, 0));
        }

        private Point3<double> GetRelativePosition(Point3<double> absolutePosition, Point3<double> referencePoint)
        {
            return new Point3<double>(
                absolutePosition.X - referencePoint.X,
                absolutePosition.Y - referencePoint.Y,
                absolutePosition.Z - referencePoint.Z);
        }
    }
}
