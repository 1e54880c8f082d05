/*
 * Classifies obstacles by the wall cells they overlap, using one standard checker created per
 * call. First, each obstacle the checker finds in a box around an external-wall cell is set to
 * Room. Then, among obstacles still of type ExternalWall, each one found around a near-wall cell
 * is set to Cutout. Both passes use the same box arguments (pipe distance, -3) and the same -100
 * to 100 range, and they work on a new list holding the input obstacles.
 */
using SyveRia.Enums;
using SyveRia.Interfaces;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MoreLinq;
using System.Collections.Generic;
using System.Linq;
using UnderfloorHeating.Common.Interfaces;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Common.Services
{
    public class ObstaclePositioningService : IObstaclePositioningService
    {
        private readonly IObstacleCheckerFactory _obstacleCheckerFactory;

        public ObstaclePositioningService(IObstacleCheckerFactory obstacleCheckerFactory)
        {
            _obstacleCheckerFactory = obstacleCheckerFactory;
        }

        public List<Obstacle> PositionObstacles(
            RoomDimensionData roomDimensionData,
            double pipeDistance,
            HashSet<Int2> outsideCells,
            HashSet<Int2> externalWallPts,
            HashSet<Int2> nearWallCellPts,
            List<Obstacle> obstacles)
        {
            var checker = _obstacleCheckerFactory.CreateChecker(ObstacleCheckerType.Standard);

            var positionedObstacles = obstacles.ToList();

            externalWallPts
            .ForEach(extWallCell =>
            {
                var obstBox = roomDimensionData.GetCellBox(extWallCell.X, extWallCell.Y, pipeDistance, -3);

                checker.GetMatchingObstacles(obstBox, roomDimensionData.ZeroCellCenterPt, -100, 100, positionedObstacles)
                    .ForEach(o =>
                    {
                        o.PositioningType = ObstaclePositioningType.Room;
                    });
            });

            // This pass must run after the Room pass. An obstacle set to Room no longer has type
            // ExternalWall, so it is skipped here. Swapping the two loops would change which
            // obstacles end up as Cutout.
            nearWallCellPts
                .ForEach(wallCell =>
                {
                    var obstBox = roomDimensionData.GetCellBox(wallCell.X, wallCell.Y, pipeDistance, -3);

                    checker.GetMatchingObstacles(obstBox, roomDimensionData.ZeroCellCenterPt, -100, 100, positionedObstacles.Where(obs => obs.PositioningType == ObstaclePositioningType.ExternalWall).ToList())
                        .ForEach(o =>
                        {
                            o.PositioningType = ObstaclePositioningType.Cutout;
                        });
                });

            return positionedObstacles;
        }
    }
}
