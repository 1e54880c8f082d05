/*
 * Renders a routing solution to a PNG file. It draws the solution through the preview service,
 * encodes the bitmap and writes the bytes to the given path.
 */
using MLUfhRoutingLibrary.Interfaces;
using SkiaSharp;
using System;
using UnderfloorHeating.BL.Models;
using UnderfloorHeating.Common.Models;
using UnderfloorHeating.Preview.Interfaces;

namespace MLUfhRoutingLibrary.Services
{
    public class DrawingService : IDrawingService
    {
        private readonly IUfhPreviewService _ufhPreviewService;

        public DrawingService(IUfhPreviewService UfhPreviewService)
        {
            _ufhPreviewService = UfhPreviewService;
        }

        public void Draw(BranchAndBoundRouteParameters Parameters, UnderfloorHeatingSolution Result, bool ShowCellTypes, string output_file_address)
        {
            SKBitmap bmp = _ufhPreviewService.DrawUFHSolution(Parameters, Result, ShowCellTypes, 500, 50);

            byte[] data = bmp.Encode(SKEncodedImageFormat.Png, 95).ToArray();

            // FileMode.Create overwrites an existing file. Any exception from opening or writing
            // the file is caught and ignored, so Draw returns normally; errors from rendering and
            // encoding above still propagate.
            try
            {
                using (System.IO.FileStream fs = new System.IO.FileStream(output_file_address, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(data, 0, data.Length);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
