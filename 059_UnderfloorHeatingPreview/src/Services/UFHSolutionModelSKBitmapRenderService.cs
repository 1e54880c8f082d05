/*
 * Paints the preview layers onto a new SkiaSharp bitmap through the injected graphics model
 * builder. Render adds an offset margin on each side and clears the bitmap. It then draws the
 * shape lists in a fixed order, so later layers cover earlier ones: room and obstacles first, then
 * the cell-type layers only when requested, then the route, entry and start markers, and finally
 * turn points and uncovered cells on top.
 */
using System.Collections.Generic;
using UnderfloorHeating.Preview.Interfaces;
using SkiaSharp;

namespace UnderfloorHeating.Preview.Services
{
    public class UFHSolutionModelSKBitmapRenderService : IUFHSolutionModelRenderService<SKBitmap>
    {
        /// <summary>
        /// Draws each individual shape; this class only decides which layers take part and in what
        /// order.
        /// </summary>
        private readonly IUfhGraphicsModelBuilder _modelBuilder;

        public UFHSolutionModelSKBitmapRenderService(IUfhGraphicsModelBuilder modelBuilder)
        {
            _modelBuilder = modelBuilder;
        }

        public SKBitmap Render(
            List<GraphicsShape> roomModel,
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
            int offset)
        {
            // Example: width 400, height 400 and offset 10 give a 420 by 420 bitmap; the canvas is
            // disposed here, but the bitmap is returned to the caller.
            var image = new SKBitmap(width + 2 * offset, height + 2 * offset);
            using (var canvas = new SKCanvas(image))
            {
                // Clearing to the empty colour leaves the margin and any unpainted area
                // transparent.
                canvas.Clear(SKColors.Empty);
                roomModel.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                obstacleModel.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                if (showCellTypes)
                {
                    freeCellModels.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                    nearWallModels.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                    nearExternalWallModels.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                    coldAreaModels.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                    nearObstacleModels.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                }

                // Only the route, turn-point and uncovered-cell lists may be null; every other
                // list is dereferenced directly.
                routeModels?.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                entryPointModel.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                startPointModel.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));

                countedTurnPointModels?.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
                uncoveredCellRectangles?.ForEach(m => _modelBuilder.DrawGraphicsShapes(m, canvas));
            }

            return image;
        }
    }
}
