// Stand-in for AutoCAD's Autodesk.AutoCAD.Colors and GraphicsInterface.FontDescriptor.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195 }

    public sealed class Color
    {
        // The first nine index colours; the others are worked out from their hue/shade place in the index.
        static readonly int[] Basic = { 0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };

        Color(ColorMethod method, short index, byte r, byte g, byte b) { this.method = method; ColorIndex = index; Red = r; Green = g; Blue = b; }

        readonly ColorMethod method;
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorIndex == 256) colorMethod = ColorMethod.ByLayer;
            else if (colorIndex == 0) colorMethod = ColorMethod.ByBlock;
            var rgb = IndexToRgb(colorIndex);
            return new Color(colorMethod, colorIndex, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, NearestIndex(red, green, blue), red, green, blue);

        public static Color FromColor(System.Drawing.Color color) => new Color(ColorMethod.ByColor, NearestIndex(color.R, color.G, color.B), color.R, color.G, color.B);

        static int IndexToRgb(int index)
        {
            if (index >= 0 && index < Basic.Length) return Basic[index];
            if (index >= 250 && index <= 255) { var v = 51 + (index - 250) * 41; return v << 16 | v << 8 | v; }
            if (index < 10 || index > 249) return Basic[7];
            double hue = (index / 10 - 1) * 15.0, value = 1.0 - (index % 10 / 2) * 0.2, sat = index % 2 == 0 ? 1.0 : 0.5;
            var c = HsvToRgb(hue, sat, value);
            return c.R << 16 | c.G << 8 | c.B;
        }

        static System.Drawing.Color HsvToRgb(double h, double s, double v)
        {
            double c = v * s, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = v - c;
            double r = 0, g = 0, b = 0;
            if (h < 60) { r = c; g = x; } else if (h < 120) { r = x; g = c; } else if (h < 180) { g = c; b = x; }
            else if (h < 240) { g = x; b = c; } else if (h < 300) { r = x; b = c; } else { r = c; b = x; }
            return System.Drawing.Color.FromArgb((int)((r + m) * 255), (int)((g + m) * 255), (int)((b + m) * 255));
        }

        static short NearestIndex(byte r, byte g, byte b)
        {
            short best = 7; double bestD = double.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                var c = IndexToRgb(i);
                double dr = (c >> 16 & 255) - r, dg = (c >> 8 & 255) - g, db = (c & 255) - b, d = dr * dr + dg * dg + db * db;
                if (d < bestD) { bestD = d; best = i; }
            }
            return best;
        }

        public override string ToString() => method == ColorMethod.ByColor ? Red + "," + Green + "," + Blue : method == ColorMethod.ByLayer ? "BYLAYER" : method == ColorMethod.ByBlock ? "BYBLOCK" : ColorIndex.ToString();
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public struct FontDescriptor
    {
        readonly bool bold, italic;
        /// <summary>
        /// The character set and pitch-and-family arguments are dropped, and only ToString shows
        /// the font. AutoCAD's FontDescriptor keeps all five values as public properties.
        /// </summary>
        public FontDescriptor(string typeFace, bool bold, bool italic, int characterSet, int pitchAndFamily) { TypeFace = typeFace; this.bold = bold; this.italic = italic; }
        internal string TypeFace { get; }
        public override string ToString() => TypeFace + (bold ? " bold" : "") + (italic ? " italic" : "");
    }
}
