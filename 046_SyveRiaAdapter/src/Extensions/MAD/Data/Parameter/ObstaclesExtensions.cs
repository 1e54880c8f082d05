/*
 * Converts auto-design obstacles into the router's legacy types. The first method builds a legacy
 * Obstacle with a vertical extent and type-derived weights. The second method picks the room
 * perimeter edge that lines up with a wall obstacle.
 */
using IObstacle = BelviLix.AutoDesign.Models.Interfaces.Data.Parameter.IObstacle;
using SyveRia.Extensions;
using SyveRia.Models;
using BelviLix.AutoDesign.Models.Extensions;
using BelviLix.AutoDesign.Models.Interfaces;

namespace SyveRia.Adapter.Extensions.MAD.Data.Parameter;

public static class ObstaclesExtensions
{
    public static Obstacle ToLegacy(this IObstacle obstacle)
    {
        var (size, offset) = obstacle.Geometry.GetSizeAndOffset();
        var poly          = obstacle.Geometry.ToPolygon2D();
        var height        = obstacle.Geometry.GetZ();

        // The Z extent runs from the geometry's base Z up to that base plus the geometry's Z size.
        // Difficulty comes from the obstacle type, not from the obstacle's own Weight.
        var result = Obstacle.FromPolygon(
            poly,
            obstacle.Type.ToLegacy(),
            height + size.Z,
            height,
            obstacle.Type.GetDifficultyLevel(),
            obstacle.Id,
            obstacle.Description
        );
        result.NearCellPreferWeight = obstacle.Type.GetNearCellPreferFactor();
        return result;
    }

    public static UnderfloorHeating.Common.Models.ExternalWall ToLegacyWall(this IObstacle obstacle, MathNet.Spatial.Euclidean.Polygon2D roomPerimeter)
    {
        var obstacleEdges = obstacle.Geometry.ToPolygon2D().Edges.ToList();
        // Keeps perimeter edges that are within one degree of parallel to some obstacle edge at
        // least as long as themselves. For example, a 4 m perimeter edge matches a parallel 4.2 m
        // wall edge but not a parallel 3.8 m one.
        var parallel      = roomPerimeter.Edges.Where(perimeter => obstacleEdges.Any( geomEdge => perimeter.IsParallelTo(geomEdge, MathNet.Spatial.Units.Angle.FromDegrees(1)) && (geomEdge.Length - perimeter.Length) >= 0))
                                           .ToList();
        if (parallel.Any() == false)
        {
            throw new ArgumentException($"None of the obstacle geometry is parallel with the perimeter segments.");
        }
        // Among the candidates, the one whose start point lies nearest to any obstacle edge wins.
        // The returned InnerLine is that perimeter edge, not the obstacle's own edge.
        var bestMatch = parallel.OrderBy(parallel => obstacleEdges.Select(edge => edge.ClosestPointTo(parallel.StartPoint).DistanceTo(parallel.StartPoint)).Min()).FirstOrDefault();
        return new UnderfloorHeating.Common.Models.ExternalWall
        {
            Description = obstacle.Description,
            Id          = obstacle.Id,
            InnerLine   = new(bestMatch.StartPoint, bestMatch.EndPoint)
        };
    }
}
