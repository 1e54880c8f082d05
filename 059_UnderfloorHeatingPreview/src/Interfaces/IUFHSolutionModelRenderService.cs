/*
 * Generic rendering contract that turns layered lists of GraphicsShape into an image of type TBmp.
 * The layers are room, obstacles, wall and external-wall margins, cold areas, free cells, obstacle
 * margins, routes, entry and start points, counted turn points and uncovered cells.
 */
using System.Collections.Generic;

namespace UnderfloorHeating.Preview.Interfaces
{
    public interface IUFHSolutionModelRenderService<TBmp>
    {
        /// <summary>
        /// Each layer arrives as its own list, with showCellTypes passed beside them. Width, height
        /// and offset are integers here, unlike the double factor and height used by the model
        /// builders.
        /// </summary>
        TBmp Render(List<GraphicsShape> roomModel,
                                List<GraphicsShape> obstacleModel,
                                List<GraphicsShape> nearWallModels,
                                List<GraphicsShape> nearExternalWallModels,
                                List<GraphicsShape> coldAreaModels,
                                List<GraphicsShape> freeCellModels,
                                List<GraphicsShape> nearObstacleModels,
                                List<GraphicsShape> routeModels,
                                List<GraphicsShape> entryPointModel,
                                List<GraphicsShape> startPointModel,
                                List<GraphicsShape> countedTurnPointModels,
                                List<GraphicsShape> uncoveredCellRectangles,
                                bool showCellTypes,
                                int width,
                                int height,
                                int offset);
    }
}
