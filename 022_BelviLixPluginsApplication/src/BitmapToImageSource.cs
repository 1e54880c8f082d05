// Converts the plug-in's bitmaps (window icons, logos) to WPF image sources.
using System.Drawing;
using System.Windows.Media;
using Welvidor.WPFAPI.Converters;

namespace BelviLix.Plugins.Application.Converters
{
    public static class BitmapToImageSource
    {
        public static ImageSource Convert(Bitmap bitmap)
        {
            return new ImageToImageSource().Convert(bitmap, typeof(ImageSource), null, null) as ImageSource;
        }
    }
}
