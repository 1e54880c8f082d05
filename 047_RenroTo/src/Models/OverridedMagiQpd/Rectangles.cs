// A rectangular size row (width, height and volume; radiators also keep fii-n and the n value).
namespace RenroTo.Models.OverridedMagiQpd
{
    /// <summary>
    /// A width, height and volume row; FiiN and NValue are extra cells that the constructor does
    /// not fill.
    /// </summary>
    public class Rectangles : Shape
    {
        /// <summary>
        /// An argument of -999 leaves that cell empty.
        /// </summary>
        public Rectangles(double width, double height, double volume)
        {
            Width = ToText(width);
            Height = ToText(height);
            Volume = ToText(volume);
        }

        public string Width { get; set; }
        public string Height { get; set; }
        public string Volume { get; set; }
        /// <summary>
        /// FiiN and NValue start as "", so they read -999 until someone sets them.
        /// </summary>
        public string FiiN { get; set; } = string.Empty;
        public string NValue { get; set; } = string.Empty;

        /// <summary>
        /// Width and height are read as whole numbers, with -999 when the cell is empty.
        /// </summary>
        public long WidthAsLong { get => ToLong(Width); set => Width = ToText(value); }
        public long HeightAsLong { get => ToLong(Height); set => Height = ToText(value); }
        /// <summary>
        /// Volume, FiiN and NValue are read as floats, so fractions such as "1.5" survive.
        /// </summary>
        public float VolumeAsFloat { get => ToFloat(Volume); set => Volume = ToText(value); }
        public float FiiNAsFloat { get => ToFloat(FiiN); set => FiiN = ToText(value); }
        public float NValueAsFloat { get => ToFloat(NValue); set => NValue = ToText(value); }
    }
}
