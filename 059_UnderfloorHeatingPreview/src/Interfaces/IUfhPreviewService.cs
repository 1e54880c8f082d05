/*
 * Declares the entry points that produce SkiaSharp bitmaps. One draws a finished solution from its
 * parameters and result. The other two preview a room, with or without a generated route.
 */
using SyveRia.Models;
using SkiaSharp;
using System.Collections.Generic;
using UnderfloorHeating.Common.Models;

namespace UnderfloorHeating.Preview.Interfaces
{
    public interface IUfhPreviewService
    {
        SKBitmap DrawUFHSolution(BranchAndBoundRouteParameters Parameters, UnderfloorHeatingSolution Result, bool ShowCellTypes, int maxDistance, int offset);
        SKBitmap GetRoomPreviewWithRoute(AutoRouterRoom room, List<ExternalWall> externalWalls, List<MathNet.Spatial.Euclidean.Point2D> generatedRoute, List<Obstacle> obstacles, int maxDistance, int offset, double pipeDistance);
        SKBitmap GetRoomPreview(AutoRouterRoom room, List<ExternalWall> externalWalls, List<Obstacle> obstacles, int maxDistance, int offset);
    }
}
