/*
 * Builds every combination of routing parameters to try, as a Cartesian product of nested loops
 * over cell weights, turning minimum, forward preference and a path-follow flag. Each weight runs
 * from 0 to maxValueForCellValues, so a negative maximum yields an empty list. Every entry gets a
 * fresh GUID name and uses PathFollowCellPreference.AvoidPathCells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveRia.Enums;
using SyveRia.Models;
using MoreLinq;
using UnderfloorHeating.BL.Interfaces;

namespace UnderfloorHeating.BL.Services
{
    public class RouteParameterCombinationsService : IRouteParameterCombinationsService
    {
        public List<(RoutingParameters Parameters, bool PathFollowAfterOneRound)> GetAllCombinations(int maxValueForCellValues, bool isForRowInstallation, bool useObstacleValues, bool hasExternalWalls)
        {
            var combinations = new List<(RoutingParameters Parameters, bool PathFollowAfterOneRound)>();

            // Without obstacle values the obstacle weight stays at 0, so that loop runs once.
            var obstacleMaxForIteration = useObstacleValues ? maxValueForCellValues : 0;
            var pathFollowValue = PathFollowCellPreference.AvoidPathCells;
            for (var wallCellValue = 0; wallCellValue <= maxValueForCellValues; wallCellValue++)
            {
                for (var pathNeighborCellValue = 0; pathNeighborCellValue <= maxValueForCellValues; pathNeighborCellValue++)
                {
                    for (var obstacleNeighborCellValue = 0; obstacleNeighborCellValue <= obstacleMaxForIteration; obstacleNeighborCellValue++)
                    {
                        for (var externalWallCellValue = 0; externalWallCellValue <= maxValueForCellValues; externalWallCellValue++)
                        {
                            // A minimum of one cell before turning is tried only when there are
                            // external walls and they carry a nonzero weight; otherwise only 0 is
                            // used.
                            var minimumCellsCombinationsMax = 0;
                            if (hasExternalWalls && externalWallCellValue > 0)
                                minimumCellsCombinationsMax = 1;
                            
                            for (var minimumCellsCombinationIndex = 0; minimumCellsCombinationIndex <= minimumCellsCombinationsMax; minimumCellsCombinationIndex++)
                            {
                                var preferForwardCombinationsMax = 1;
                                // This loop runs exactly once, since both its start and its
                                // maximum are 1.
                                for (var preferForwardCombinationsIndex = 1; preferForwardCombinationsIndex <= preferForwardCombinationsMax; preferForwardCombinationsIndex++)
                                {
                                    // A row installation tries both forward preferences.
                                    // Otherwise, two path-follow options are tried instead, so
                                    // each case gives two variants, told apart by the paired flag.
                                    var preferForwardValues = (!isForRowInstallation ? new List<bool> { true } : new List<bool> { true, false });
                                    var pathFollowAfterOneRoundValues = (!isForRowInstallation ? new List<bool> { false, true } : new List<bool> { false });
                                        
                                    // These lambdas run immediately, so they read the loop
                                    // variables' current values.
                                    preferForwardValues.ForEach(preferForwardNeighbor =>
                                    {
                                        pathFollowAfterOneRoundValues.ForEach(pathFollowAfterOneRound =>
                                        {
                                            // Each case is repeated for PreferForwardValue 0
                                            // through 7, giving eight entries per forward and
                                            // path-follow choice.
                                            Enumerable.Range(0, 8).ForEach(preferForwardChangeValue =>
                                            {
                                                // The path-follow flag is returned beside the
                                                // parameters rather than stored in them.
                                                combinations.Add((new RoutingParameters
                                                {
                                                    ExternalWallCellValue = externalWallCellValue,
                                                    MinCellsBeforeTurning = minimumCellsCombinationIndex,
                                                    Name = Guid.NewGuid().ToString(),
                                                    ObstacleNeighborCellValue = obstacleNeighborCellValue,
                                                    PathFollowCellPreference = pathFollowValue,
                                                    PathNeighborCellValue = pathNeighborCellValue,
                                                    PreferForwardNeighbor = preferForwardNeighbor,
                                                    WallCellValue = wallCellValue,
                                                    PreferForwardValue = preferForwardChangeValue
                                                }, pathFollowAfterOneRound));
                                            });
                                        });
                                    });
                                }
                            }
                        }
                        
                    }
                }
            }

            // The count is the product of the loop sizes: with maximum 1, no obstacle values,
            // external walls and row installation, it is 2 wall × 2 path neighbor × 1 obstacle × 3
            // (external 0 with one minimum, external 1 with two) × 2 forward × 8 = 192.
            return combinations;
        }
    }
}
