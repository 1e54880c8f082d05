// Conversions of numbers, points and vectors to and from the invariant text that the add-on's part attributes and commands use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;

namespace BelviLix.Plugins.Utils
{
    public static class TypeConversion
    {
        /// <summary>A number in invariant culture, e.g. 1.5.</summary>
        public static string NPVtoString(double value) => value.ToString(CultureInfo.InvariantCulture);

        public static string NPVtoString(string value) => value;

        /// <summary>A point as "X Y Z" in invariant culture, e.g. "1.5 2 0".</summary>
        public static string NPVtoString(Point3D point) => NPVtoString(point.X) + " " + NPVtoString(point.Y) + " " + NPVtoString(point.Z);

        /// <summary>A vector as "X Y Z" in invariant culture.</summary>
        public static string NPVtoString(Vector3D vector) => NPVtoString(vector.X) + " " + NPVtoString(vector.Y) + " " + NPVtoString(vector.Z);

        /// <summary>An optional point or vector; no value gives an empty string.</summary>
        public static string NPVtoString(Point3D? point) => point.HasValue ? NPVtoString(point.Value) : string.Empty;

        public static string NPVtoString(Vector3D? vector) => vector.HasValue ? NPVtoString(vector.Value) : string.Empty;

        public static double Clamp(double value, double min, double max) => value < min ? min : value > max ? max : value;

        /// <summary>The values joined with single spaces in invariant culture; an empty sequence gives an empty string.</summary>
        public static string GetSpaceDelimeteredString<T>(IEnumerable<T> values)
        {
            return values == null ? string.Empty : string.Join(" ", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
        }

        /// <summary>Parses space-separated invariant values; empty text gives an empty list.</summary>
        public static List<T> GetListFromSpaceDelimeteredString<T>(string text)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            return (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => (T)converter.ConvertFromInvariantString(s)).ToList();
        }

        /// <summary>Two upper-case hex digits a byte, e.g. {0x0A, 0xFF} gives "0AFF".</summary>
        public static string ByteArrayToHexString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
