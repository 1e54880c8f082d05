/*
 * Provides reflection and conversion helpers. ToDerived copies property values from a base-typed
 * object into a new derived instance. CastTo converts a value to a requested type, using a
 * matching Convert method for primitive sources and Convert.ChangeType for everything else.
 * GetDefault supplies the result CastTo returns for null.
 */
using System;
using System.Reflection;

namespace BelviLix.AutoDesign.Common.Utils
{
    internal static class TypeUtils
    {
        /// <summary>
        /// Reads only properties visible on TBase, so properties of tBase's runtime type beyond
        /// TBase are not copied, and properties found only on TDerived keep their constructor
        /// values. The copy is shallow, so reference-typed values are shared with tBase.
        /// </summary>
        public static TDerived ToDerived<TBase, TDerived>(TBase tBase, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) where TDerived : TBase, new()
        {
            TDerived result = new TDerived();
            var baseProperties = typeof(TBase).GetProperties(bindingFlags);
            foreach (var propertyInfo in baseProperties)
            {
                if (propertyInfo.CanRead && propertyInfo.CanWrite)
                {
                    // The derived type is searched with the same binding flags; a property not found
                    // there under that name (such as a private base property) is set through the base.
                    (typeof(TDerived).GetProperty(propertyInfo.Name, bindingFlags) ?? propertyInfo).SetValue(result, propertyInfo.GetValue(tBase, null), null);
                }
            }
            return result;
        }

        /// <summary>
        /// The boxed result of the non-generic overload is unboxed to T; for example,
        /// CastTo&lt;int&gt;(null) gives 0 through GetDefault.
        /// </summary>
        public static T CastTo<T>(this object obj)
        {
            return (T)obj.CastTo(typeof(T));
        }

        public static object CastTo(this object obj, Type toType)
        {
            if (obj == null)
                return toType.GetDefault();

            var objType = obj.GetType();
            // An exact type match returns the same object with no conversion.
            if (objType == toType)
                return obj;

            // Try to perform casts only on values types until it is verified that these casts can be reliably done on reference types, too.
            if (objType.IsPrimitive)
            {
                // Matches on the simple type name. The Convert methods round and range-check, so
                // the double 2.5 to Int32 gives 2 and the int 300 to Byte throws
                // OverflowException. A target such as a nullable int has the name Nullable`1,
                // falls to the default branch and throws.
                switch (toType.Name)
                {
                    case "char":
                    case "Char":
                        return Convert.ToChar(obj);
                    case "byte":
                    case "Byte":
                        return Convert.ToByte(obj);
                    case "short":
                    case "Int16":
                        return Convert.ToInt16(obj);
                    case "int":
                    case "Int32":
                        return Convert.ToInt32(obj);
                    case "long":
                    case "Int64":
                        return Convert.ToInt64(obj);
                    case "ushort":
                    case "UInt16":
                        return Convert.ToUInt16(obj);
                    case "uint":
                    case "UInt32":
                        return Convert.ToUInt32(obj);
                    case "ulong":
                    case "UInt64":
                        return Convert.ToUInt64(obj);
                    case "decimal":
                    case "Decimal":
                        return Convert.ToDecimal(obj);
                    case "float":
                    case "Single":
                        return Convert.ToSingle(obj);
                    case "double":
                    case "Double":
                        return Convert.ToDouble(obj);
                    case "string":
                    case "String":
                        return Convert.ToString(obj);
                    default:
                        throw new ArgumentOutOfRangeException("Unsupported primitive type conversion " + toType.Name);
                }
            }
            else
            {
                // Non-primitive sources, including decimal and string, go here; for example, the
                // string "42" to Int32 gives 42, parsed with the current culture.
                // InvalidCastException is thrown when obj is not IConvertible.
                return Convert.ChangeType(obj, toType);
            }
        }


        /// <summary>
        /// Value types get a zero-filled instance from Activator.CreateInstance, such as 0 for int
        /// or false for bool. A Nullable type yields null, because an empty nullable boxes to null,
        /// and reference types also give null.
        /// </summary>
        public static object GetDefault(this Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }
    }
}
