using SkiaSharp;
using System.IO;

namespace UnderfloorHeating.Preview.Interfaces
{
    /// <summary>
    /// Service to get preview memory streams from Bitmaps.
    /// </summary>
    public interface IUfhPreviewMemoryStreamService
    {
        /// <summary>
        /// Return preview memory stream from bitmap.
        /// </summary>
        /// <param name="bitmap">Bitmap to convert.</param>
        /// <returns>Memory stream.</returns>
        MemoryStream GetPreviewMemoryStream(SKBitmap bitmap);
    }
}
