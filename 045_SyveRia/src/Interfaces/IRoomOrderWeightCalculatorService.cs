/*
 * Computes an integer discount for a grid point from room type weights and the point's position,
 * pointOrderNr of totalPointsNr, in the ordering.
 */
using System.Collections.Generic;

using SyveRia.Models;
using SyveRia.Models.Geometry;

namespace SyveRia.Interfaces
{
    public interface IRoomOrderWeightCalculatorService
    {
        int GetRoomTypeDiscount(
            AutoRouterSpace space,
            Int2 point,
            Dictionary<string, int> roomTypeOrderWeights,
            int pointOrderNr,
            int totalPointsNr);
    }
}
