// The editable rows behind the size grids: each value is kept as text, "" for an empty cell, and read back through the As* members (-999 for empty).
using System.Globalization;

namespace RenroTo.Models.OverridedMagiQpd
{
    public abstract class Shape
    {
        public const float EmptyValue = -999f;

        public static string ToText(double value)
        {
            return value == EmptyValue ? string.Empty : value.ToString(CultureInfo.InvariantCulture);
        }

        public static float ToFloat(string text)
        {
            return float.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out float value) ? value : EmptyValue;
        }

        public static double ToDouble(string text)
        {
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double value) ? value : EmptyValue;
        }

        public static long ToLong(string text)
        {
            return long.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out long value) ? value : (long)EmptyValue;
        }
    }
}
