/*
 * Maps an ObstacleCheckerType to a new checker instance, creating a fresh object on every call.
 * Each of the four listed enum values has its own checker class.
 */
using SyveRia.Enums;
using System;
using SyveRia.Interfaces;
using SyveRia.Services.Checkers.Obstacle;

namespace SyveRia.Services
{
    public class ObstacleCheckerFactory : IObstacleCheckerFactory
    {
        public IObstacleChecker CreateChecker(ObstacleCheckerType type)
        {
            switch (type)
            {
                case ObstacleCheckerType.ByBothPointAndPolygon:
                    return new ObstacleCombinedPointAndPolygonChecker();

                case ObstacleCheckerType.ByPolygonIntersect:
                    return new ObstaclePolygonIntersectChecker();

                case ObstacleCheckerType.ByPointInsidePolygon:
                    return new ObstaclePointInPolygonChecker();

                case ObstacleCheckerType.None:
                    return new NoObstacleChecker();
            }

            // Any value without a case, such as an undefined enum number, falls through the switch
            // and throws.
            throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }
}
