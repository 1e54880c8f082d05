using System;

namespace RenriRix.Utils.QPD.Extensions
{
    /// <summary>
    /// How a .NET type is stored in a product database: as a simple value, as an array of simple
    /// values, or as a structure (a complex type, or an array of them).
    /// </summary>
    public static class QpdTypeExtensions
    {
        public static bool IsSimpleTypeInQpd(this Type type)
        {
            return type == typeof(byte) || type == typeof(short) || type == typeof(int) || type == typeof(long)
                || type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong)
                || type == typeof(float) || type == typeof(double) || type == typeof(decimal)
                || type == typeof(string);
        }

        public static bool IsArrayInQpd(this Type type)
        {
            return type.IsArray;
        }

        public static Type GetElementTypeInQpd(this Type type)
        {
            return type.IsArray ? type.GetElementType() : null;
        }

        public static bool IsComplexTypeInQpd(this Type type)
        {
            return !type.IsArray && !type.IsSimpleTypeInQpd() && type != typeof(object);
        }
    }
}
