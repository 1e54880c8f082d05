/*
 * Turns the order weight of the room type that contains a grid point into an integer discount from
 * 0 to 100. The weight is multiplied by 10, then faded by the square of the fraction of points
 * still remaining after this one.
 */
using SyveRia.Interfaces;
using SyveRia.Interfaces.Factories;
using SyveRia.Models;
using SyveRia.Models.Geometry;
using MathNet.Spatial.Euclidean;
using System;
using System.Collections.Generic;

namespace SyveRia.Services
{
    public class RoomOrderWeightCalculatorService : IRoomOrderWeightCalculatorService
    {
        private static double fadePower = 2d;
        /// <summary>
        /// The scale that maps a room-type weight to discount units.
        /// </summary>
        private static double discountMultiplier = 10d;

        private readonly IRoomFinderFactory _roomFinderFactory;

        public RoomOrderWeightCalculatorService(IRoomFinderFactory roomFinderFactory)
        {
            _roomFinderFactory = roomFinderFactory;
        }

        public int GetRoomTypeDiscount(AutoRouterSpace space, Int2 point, Dictionary<string, int> roomTypeOrderWeights, int pointOrderNr, int totalPointsNr)
        {
            // A zero total would make the fade fraction a division by zero.
            if (totalPointsNr == 0)
                throw new ArgumentOutOfRangeException();

            var discountReal = 0d;
            var targetRoomReal = _roomFinderFactory.Create(space?.Rooms).FindRoomInPt(new Point2D(point.X, point.Y));
            // The discount stays 0 when no room is found or its type has no weight.
            if (targetRoomReal != null && roomTypeOrderWeights?.ContainsKey(targetRoomReal.Type) == true)
            {
                discountReal = roomTypeOrderWeights[targetRoomReal.Type];
            }


            discountReal *= discountMultiplier;

            //b/a ## ^p
            var diminishMultiplier = Math.Pow((totalPointsNr - pointOrderNr) / (double) totalPointsNr, fadePower);
            // Example: weight 4 gives 40, and with 10 points at order 5 the factor is (5/10)^2 =
            // 0.25, which gives 10. Math.Round on a double rounds halves to even.
            discountReal = Math.Round(discountReal * diminishMultiplier);

            // The result is clamped to 0–100, so a negative weight yields 0.
            if (discountReal > 100)
                return 100;
            if (discountReal < 0)
                return 0;

            return (int)discountReal;
        }
    }
}
