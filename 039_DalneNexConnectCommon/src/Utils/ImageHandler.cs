/*
 * Converts GDI+ bitmaps for WPF. ImageHandler passes a bitmap through an in-memory PNG into a
 * frozen BitmapImage, and ImageUtils draws a resized copy.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DalneNex.Connect.Common.Utils
{
    /// <summary>Turns bitmaps into the WPF images the ribbon shows.</summary>
    public static class ImageHandler
    {
        public static ImageSource ToImageSource(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream during EndInit, so the image stays usable after
                // the memory stream is disposed on return.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // Freezing makes the image read-only, so threads other than the one that created
                // it can use it.
                image.Freeze();
                return image;
            }
        }
    }

    public static class ImageUtils
    {
        /// <summary>A copy of the bitmap scaled to the width, keeping its aspect ratio.</summary>
        public static Bitmap ScaleToFitWidth(Bitmap bitmap, int width)
        {
            // The height keeps the aspect ratio and is at least 1; for example, a 200x100 bitmap
            // scaled to width 50 gives round(100*50/200) = 25.
            int height = Math.Max(1, (int)Math.Round(bitmap.Height * (double)width / bitmap.Width));
            var scaled = new Bitmap(width, height);
            using (var g = Graphics.FromImage(scaled))
                g.DrawImage(bitmap, 0, 0, width, height);
            // The caller owns the new bitmap; the source bitmap is left unchanged.
            return scaled;
        }
    }
}
