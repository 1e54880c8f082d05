// A range of rectangular sizes: minimum, maximum and step of width and height.
namespace RenroTo.Models.OverridedMagiQpd
{
    /// <summary>
    /// A size range given by minimum, maximum and step for both width and height, each kept as text
    /// with whole-number views.
    /// </summary>
    public class RectangleRange : Shape
    {
        /// <summary>
        /// All six values are set here, so on a new range no cell is null; any argument of -999 is
        /// stored as "".
        /// </summary>
        public RectangleRange(double minWidth, double maxWidth, double widthStep, double minHeight, double maxHeight, double heightStep)
        {
            MinWidth = ToText(minWidth);
            MaxWidth = ToText(maxWidth);
            WidthStep = ToText(widthStep);
            MinHeight = ToText(minHeight);
            MaxHeight = ToText(maxHeight);
            HeightStep = ToText(heightStep);
        }

        /// <summary>
        /// Unlike the other rows, these cells have no "" initializer and rely on the constructor to
        /// fill them.
        /// </summary>
        public string MinWidth { get; set; }
        public string MaxWidth { get; set; }
        public string WidthStep { get; set; }
        public string MinHeight { get; set; }
        public string MaxHeight { get; set; }
        public string HeightStep { get; set; }

        /// <summary>
        /// Each view reads its cell as a long, with -999 for an empty or unparsable cell; writing
        /// -999 sets the cell to "".
        /// </summary>
        public long MinWidthAsLong { get => ToLong(MinWidth); set => MinWidth = ToText(value); }
        public long MaxWidthAsLong { get => ToLong(MaxWidth); set => MaxWidth = ToText(value); }
        public long WidthStepAsLong { get => ToLong(WidthStep); set => WidthStep = ToText(value); }
        public long MinHeightAsLong { get => ToLong(MinHeight); set => MinHeight = ToText(value); }
        public long MaxHeightAsLong { get => ToLong(MaxHeight); set => MaxHeight = ToText(value); }
        public long HeightStepAsLong { get => ToLong(HeightStep); set => HeightStep = ToText(value); }
    }
}
