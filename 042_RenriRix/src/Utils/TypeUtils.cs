/*
 * Converts values between types at run time: ToDerived copies property values into a new derived
 * instance by reflection, and CastTo returns a default for null, the object itself for the same
 * type, a Convert call picked by target type name for primitive sources, or Convert.ChangeType
 * otherwise.
 */
using System;
using System.Reflection;

namespace RenriRix.Utils
{
	public static class TypeUtils
	{
		/// <summary>
		/// Copies every readable and writable property of TBase into a new TDerived. A property the
		/// derived type does not expose under the same flags (such as a private base property) is
		/// set through the base.
		/// </summary>
		public static TDerived ToDerived<TBase, TDerived>(TBase tBase, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) where TDerived : TBase, new()
		{
			var tDerived = new TDerived();

			PropertyInfo[] propertyInfoList = typeof(TBase).GetProperties(bindingFlags);
			foreach (var item in propertyInfoList)
			{
				// Only properties with both a getter and a setter are copied, and values are
				// assigned as they are, so a reference-type property shares one object between
				// tBase and the result.
				if (item.CanRead && item.CanWrite)
				{
					(typeof(TDerived).GetProperty(item.Name, bindingFlags) ?? item).SetValue(tDerived, item.GetValue(tBase, null), null);
				}
			}

			return tDerived;
		}

		public static T CastTo<T>(this object obj)
		{
			return (T)obj.CastTo(typeof(T));
		}

		public static object CastTo(this object obj, Type toType)
		{
			if (obj is null)
			{
				// A null source gives the target's default, such as 0 for int or null for string,
				// instead of throwing.
				return toType.GetDefault();
			}

			var fromType = obj.GetType();
			if (fromType == toType)
			{
				return obj;
			}

			if (fromType.IsPrimitive)
			{
				// A primitive source converted to an unlisted target, such as Boolean, throws; for
				// example, a double 3.7 converted to Int32 rounds to 4.
				switch (toType.Name)
				{
					case "Char":
					case "char":
						return Convert.ToChar(obj);
					case "Byte":
					case "byte":
						return Convert.ToByte(obj);
					case "Int16":
					case "short":
						return Convert.ToInt16(obj);
					case "Int32":
					case "int":
						return Convert.ToInt32(obj);
					case "Int64":
					case "long":
						return Convert.ToInt64(obj);
					case "UInt16":
					case "ushort":
						return Convert.ToUInt16(obj);
					case "UInt32":
					case "uint":
						return Convert.ToUInt32(obj);
					case "UInt64":
					case "ulong":
						return Convert.ToUInt64(obj);
					case "Decimal":
					case "decimal":
						return Convert.ToDecimal(obj);
					case "Single":
					case "float":
						return Convert.ToSingle(obj);
					case "Double":
					case "double":
						return Convert.ToDouble(obj);
					case "String":
					case "string":
						return Convert.ToString(obj);
					default:
						throw new ArgumentOutOfRangeException("Unsupported primitive type conversion " + toType.Name);
				}
			}

			return Convert.ChangeType(obj, toType);
		}

		public static object GetDefault(this Type type)
		{
			if (type.IsValueType)
			{
				// Value types get their zeroed instance, for example false for bool.
				return Activator.CreateInstance(type);
			}

			return null;
		}
	}
}
