/*
 * Extension methods for ProductAttribute that copy an attribute and fill its value from text or
 * from any object, based on the attribute's Type. Each SetValueAccordingToType overload picks one
 * of four branches from Type: a primitive or decimal, an array, a generic type, or anything else.
 * It then matches the value or element type by its Name and converts with GetStringAsPrimitive or
 * GetObjectAsPrimitive. Text meant for arrays and generic types is first cut into pieces by
 * GetValues. Both overloads catch exceptions raised while converting and report them as false, so
 * a caller learns only that conversion failed, not why.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenroTo.Utils;

namespace RenroTo.Models
{
    /// <summary>
    /// Holds only static extension methods and no fields, so each method works solely on its
    /// arguments and the attribute passed in.
    /// </summary>
    public static class ProductAttributeExtensions
    {
        /// <summary>
        /// Returns a new ProductAttribute with the same ID, name, structure type, value and Type.
        /// The value passes through CloneObject from RenroTo.Utils rather than being assigned
        /// directly. A null source gives null instead of throwing.
        /// </summary>
        public static ProductAttribute Clone(this ProductAttribute thisPA)
        {
            if (thisPA == null) return null;

            ProductAttribute pa = new ProductAttribute()
            {
                AttributeID = thisPA.AttributeID,
                AttributeName = thisPA.AttributeName,
                StructureType = thisPA.StructureType,
            };
            // The value is read as object, so any stored type, including arrays and lists, goes
            // through the same CloneObject call.
            pa.SetValue(thisPA.GetValue<object>().CloneObject());
            // Type is assigned after SetValue, so the copy ends with the source's Type whatever
            // SetValue did to it.
            pa.Type = thisPA.Type;

            return pa;
        }

        /// <summary>
        /// 根据类型解析字符串
        /// </summary>
        /// <param name="thisPA"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static bool SetValueAccordingToType(this ProductAttribute thisPA, string strValue)
        {
            // Everything, including reading thisPA.Type, runs inside this try. A null attribute, a
            // null Type or a parse error therefore ends in the catch and gives false rather than
            // an exception.
            try
            {
                Type type = thisPA.Type;
                // Decimal is added by hand because IsPrimitive is false for it. Boolean, SByte,
                // IntPtr and UIntPtr pass this test but have no case below, so they fall to the
                // default and the method returns false without touching the value.
                if (type.IsPrimitive || type == typeof(decimal))//如果类型是基元类型。基元类型包括 Boolean、Byte、SByte、Int16、UInt16、Int32、UInt32、Int64、UInt64、IntPtr、UIntPtr、Char、Double 和 Single。这些类型都不包括 Decimal
                {
                    // Empty or null text clears the attribute and counts as failure. For the same
                    // input, the array and generic branches instead store null and report success.
                    if (string.IsNullOrEmpty(strValue))
                    {
                        thisPA.Clear();
                        return false;
                    }
                    // Type.Name gives the CLR name, such as Int32 or Single. Each case returns
                    // whether SetValue returned non-null. Example: Type int and "42" go through
                    // int.Parse to 42 and are stored. If parsing throws, as with "300" for a Byte,
                    // SetValue is never reached, the previous value stays and the catch returns
                    // false.
                    switch (type.Name)
                    {
                        case "char":
                        case "Char":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<char>()) != null;
                        case "byte":
                        case "Byte":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<byte>()) != null;
                        case "short":
                        case "Int16":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<short>()) != null;
                        case "int":
                        case "Int32":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<int>()) != null;
                        case "long":
                        case "Int64":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<long>()) != null;
                        case "UInt16":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<UInt16>()) != null;
                        case "uint":
                        case "UInt32":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<UInt32>()) != null;
                        case "UInt64":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<UInt64>()) != null;
                        case "decimal":
                        case "Decimal":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<decimal>()) != null;
                        case "float":
                        case "Single":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<float>()) != null;
                        case "double":
                        case "Double":
                            return thisPA.SetValue(strValue.GetStringAsPrimitive<double>()) != null;
                        case "string":
                        case "String":
                            return thisPA.SetValue(strValue) != null;
                        default:
                            break;
                    }
                }
                else if (type.IsArray)
                {
                    // GetElementType gives the element type of the array type, so for int[] the
                    // name matched below is Int32.
                    string elementTypeName = type.GetElementType().Name;
                    // GetValues returns null for empty text, which stores null and still returns
                    // true. Example for int[]: "1; 2;3" splits on ';' into "1", "2", "3" after
                    // trimming and becomes {1, 2, 3}. "1,,3" becomes {1, 0, 3} because an empty
                    // piece parses to default.
                    string[] values = GetValues(strValue);

                    switch (elementTypeName)
                    {
                        case "char":
                        case "Char":
                            // Array.ConvertAll parses every piece before SetValue runs. One bad
                            // piece therefore throws, leaves the old value in place and makes the
                            // method return false.
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<char>()));
                            return true;
                        case "byte":
                        case "Byte":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<byte>()));
                            return true;
                        case "short":
                        case "Int16":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<short>()));
                            return true;
                        case "int":
                        case "Int32":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<int>()));
                            return true;
                        case "long":
                        case "Int64":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<long>()));
                            return true;
                        case "UInt16":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<UInt16>()));
                            return true;
                        case "uint":
                        case "UInt32":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<UInt32>()));
                            return true;
                        case "UInt64":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<UInt64>()));
                            return true;
                        case "float":
                        case "Single":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<float>()));
                            return true;
                        case "double":
                        case "Double":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<double>()));
                            return true;
                        case "decimal":
                        case "Decimal":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<decimal>()));
                            return true;
                        case "string":
                        case "String":
                            // String elements need no parsing, so the trimmed pieces array itself
                            // is passed on.
                            thisPA.SetValue(values);
                            return true;
                        default:
                            break;
                    }
                }
                else if (type.IsGenericType)
                {
                    // Only the first generic argument is read, and the result is always built as a
                    // List of it, whatever the generic type definition is. Example: List<int> with
                    // "4,5" yields a List<int> holding 4 and 5.
                    string elementTypeName = type.GetGenericArguments().FirstOrDefault().Name;
                    string[] values = GetValues(strValue);

                    switch (elementTypeName)
                    {
                        case "char":
                        case "Char":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<char>()).ToList());
                            return true;
                        case "byte":
                        case "Byte":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<byte>()).ToList());
                            return true;
                        case "short":
                        case "Int16":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<short>()).ToList());
                            return true;
                        case "int":
                        case "Int32":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<int>()).ToList());
                            return true;
                        case "long":
                        case "Int64":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<long>()).ToList());
                            return true;
                        case "UInt16":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<UInt16>()).ToList());
                            return true;
                        case "uint":
                        case "UInt32":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<UInt32>()).ToList());
                            return true;
                        case "UInt64":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<UInt64>()).ToList());
                            return true;
                        case "float":
                        case "Single":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<float>()).ToList());
                            return true;
                        case "double":
                        case "Double":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<double>()).ToList());
                            return true;
                        case "decimal":
                        case "Decimal":
                            thisPA.SetValue(values == null ? null : Array.ConvertAll(values, s => s.GetStringAsPrimitive<decimal>()).ToList());
                            return true;
                        case "string":
                        case "String":
                            // values?.ToList() passes null through when the text was empty.
                            thisPA.SetValue(values?.ToList());
                            return true;
                        default:
                            break;
                    }
                }
                else
                {
                    // Types outside the three branches above accept only string, which stores the
                    // raw text unchanged, including null or empty. Any other type gives false.
                    switch (type.Name)
                    {
                        case "string":
                        case "String":
                            thisPA.SetValue(strValue);
                            return true;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Reached after an unmatched type name or a caught exception.
            return false;
        }

        /// <summary>
        /// 根据类型解析Object
        /// </summary>
        /// <param name="thisPA"></param>
        /// <param name="objValue"></param>
        /// <returns></returns>
        public static bool SetValueAccordingToType(this ProductAttribute thisPA, object objValue)
        {
            // String input is sent to the text overload, so "1,2" for an int[] attribute is split
            // and parsed the same way. A null reference is not a string and stays on this path.
            if (objValue is string) return thisPA.SetValueAccordingToType(objValue as string);

            // As in the text overload, every exception inside this block is caught and turned into
            // false.
            try
            {
                Type type = thisPA.Type;
                if (type.IsPrimitive || type == typeof(decimal))//如果类型是基元类型。基元类型包括 Boolean、Byte、SByte、Int16、UInt16、Int32、UInt32、Int64、UInt64、IntPtr、UIntPtr、Char、Double 和 Single。这些类型都不包括 Decimal
                {
                    // Null clears the attribute and fails, matching empty text in the text
                    // overload.
                    if (objValue == null)
                    {
                        thisPA.Clear();
                        return false;
                    }
                    // GetObjectAsPrimitive unboxes an exact match and otherwise converts. A boxed
                    // int 7 on an Int64 attribute is stored as 7L. A double 2.5 on an Int32
                    // attribute goes through Convert.ChangeType and becomes 2, because Convert
                    // rounds to the nearest even value.
                    switch (type.Name)
                    {
                        case "char":
                        case "Char":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<char>()) != null;
                        case "byte":
                        case "Byte":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<byte>()) != null;
                        case "short":
                        case "Int16":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<short>()) != null;
                        case "int":
                        case "Int32":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<int>()) != null;
                        case "long":
                        case "Int64":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<long>()) != null;
                        case "UInt16":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<UInt16>()) != null;
                        case "uint":
                        case "UInt32":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<UInt32>()) != null;
                        case "UInt64":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<UInt64>()) != null;
                        case "float":
                        case "Single":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<float>()) != null;
                        case "double":
                        case "Double":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<double>()) != null;
                        case "decimal":
                        case "Decimal":
                            return thisPA.SetValue(objValue.GetObjectAsPrimitive<decimal>()) != null;
                        case "string":
                        case "String":
                            return thisPA.SetValue(objValue != null ? objValue.ToString() : null) != null;
                        default:
                            break;
                    }
                }
                else if (type.IsArray)
                {
                    // The array branch reads any array, including one typed as int[], as an
                    // object[]. Any other value, including null, leaves objValues null, so null
                    // is stored and true is returned.
                    object[] objValues = objValue as object[] ?? (objValue as Array)?.Cast<object>().ToArray();
                    string elementTypeName = type.GetElementType().Name;
                    if (string.IsNullOrEmpty(elementTypeName)) return false;

                    // Each element is converted on its own with GetObjectAsPrimitive. An object[]
                    // holding 1, "2" and 3.0 becomes the int[] {1, 2, 3}: the int is unboxed, the
                    // string is parsed and the double goes through Convert.ChangeType. A null
                    // element becomes 0.
                    switch (elementTypeName)
                    {
                        case "char":
                        case "Char":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<char>()));
                            return true;
                        case "byte":
                        case "Byte":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<byte>()));
                            return true;
                        case "short":
                        case "Int16":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<short>()));
                            return true;
                        case "int":
                        case "Int32":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<int>()));
                            return true;
                        case "long":
                        case "Int64":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<long>()));
                            return true;
                        case "UInt16":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<UInt16>()));
                            return true;
                        case "uint":
                        case "UInt32":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<UInt32>()));
                            return true;
                        case "UInt64":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<UInt64>()));
                            return true;
                        case "float":
                        case "Single":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<float>()));
                            return true;
                        case "double":
                        case "Double":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<double>()));
                            return true;
                        case "decimal":
                        case "Decimal":
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o.GetObjectAsPrimitive<decimal>()));
                            return true;
                        case "string":
                        case "String":
                            // Null elements stay null, and every other element becomes its
                            // ToString text.
                            thisPA.SetValue(objValues == null ? null : Array.ConvertAll(objValues, o => o != null ? o.ToString() : null));
                            return true;
                        case "object":
                        case "Object":
                            // No conversion happens here. When objValue already is an object[], or
                            // a string[] through array covariance, that same array reference is
                            // handed to SetValue.
                            thisPA.SetValue(objValues);
                            return true;
                        default:
                            break;
                    }
                }
                else if (type.IsGenericType)
                {
                    // Unlike the array branch, the generic branch converts nothing. objValue must
                    // already be a List of exactly the element type, or the cast below throws
                    // InvalidCastException and the catch turns it into false. A List<int> offered
                    // to a List<long> attribute therefore fails.
                    string elementTypeName = type.GetGenericArguments().FirstOrDefault()?.Name;
                    if (string.IsNullOrEmpty(elementTypeName)) return false;

                    switch (elementTypeName)
                    {
                        case "char":
                        case "Char":
                            // ToList copies the list, so SetValue gets a new List rather than the
                            // caller's. A null objValue casts to null, stores null and returns
                            // true.
                            thisPA.SetValue(((List<char>)objValue)?.ToList());
                            return true;
                        case "byte":
                        case "Byte":
                            thisPA.SetValue(((List<byte>)objValue)?.ToList());
                            return true;
                        case "short":
                        case "Int16":
                            thisPA.SetValue(((List<short>)objValue)?.ToList());
                            return true;
                        case "int":
                        case "Int32":
                            thisPA.SetValue(((List<int>)objValue)?.ToList());
                            return true;
                        case "long":
                        case "Int64":
                            thisPA.SetValue(((List<long>)objValue)?.ToList());
                            return true;
                        case "ushort":
                        case "UInt16":
                            thisPA.SetValue(((List<UInt16>)objValue)?.ToList());
                            return true;
                        case "uint":
                        case "UInt32":
                            thisPA.SetValue(((List<UInt32>)objValue)?.ToList());
                            return true;
                        case "ulong":
                        case "UInt64":
                            thisPA.SetValue(((List<UInt64>)objValue)?.ToList());
                            return true;
                        case "float":
                        case "Single":
                            thisPA.SetValue(((List<float>)objValue)?.ToList());
                            return true;
                        case "double":
                        case "Double":
                            thisPA.SetValue(((List<double>)objValue)?.ToList());
                            return true;
                        case "decimal":
                        case "Decimal":
                            thisPA.SetValue(((List<decimal>)objValue)?.ToList());
                            return true;
                        case "string":
                        case "String":
                            thisPA.SetValue(((List<string>)objValue)?.ToList());
                            return true;
                        case "object":
                        case "Object":
                            thisPA.SetValue(((List<object>)objValue)?.ToList());
                            return true;
                        default:
                            break;
                    }
                }
                else
                {
                    // Object-typed attributes take the value as it is. String-typed ones store its
                    // ToString text, or null.
                    switch (type.Name)
                    {
                        case "string":
                        case "String":
                            thisPA.SetValue(objValue != null ? objValue.ToString() : null);
                            return true;
                        case "object":
                        case "Object":
                            thisPA.SetValue(objValue);
                            return true;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            // Reached when no case matched or an exception was caught.
            return false;
        }

        /// <summary>
        /// 将字符串转换为指定的数值类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static T GetStringAsPrimitive<T>(this string strValue) where T : struct
        {
            // Empty or null text gives default(T) without parsing: zero for numbers and the null
            // character for char.
            if (string.IsNullOrEmpty(strValue)) return default(T);

            Type type = typeof(T);
            object obj = null;
            // The numeric Parse methods use the current culture, so how "1.5" reads as a double
            // depends on that culture's decimal separator. char.Parse needs exactly one character.
            // Bad or out-of-range text throws FormatException or OverflowException, which this
            // method does not catch.
            switch (type.Name)
            {
                case "char":
                case "Char":
                    obj = char.Parse(strValue);
                    break;
                case "byte":
                case "Byte":
                    obj = byte.Parse(strValue);
                    break;
                case "short":
                case "Int16":
                    obj = short.Parse(strValue);
                    break;
                case "int":
                case "Int32":
                    obj = int.Parse(strValue);
                    break;
                case "long":
                case "Int64":
                    obj = long.Parse(strValue);
                    break;
                case "UInt16":
                    obj = UInt16.Parse(strValue);
                    break;
                case "uint":
                case "UInt32":
                    obj = UInt32.Parse(strValue);
                    break;
                case "UInt64":
                    obj = UInt64.Parse(strValue);
                    break;
                case "float":
                case "Single":
                    obj = float.Parse(strValue);
                    break;
                case "double":
                case "Double":
                    obj = double.Parse(strValue);
                    break;
                case "decimal":
                case "Decimal":
                    obj = decimal.Parse(strValue);
                    break;
                case "string":
                case "String":
                    obj = strValue;
                    break;
                default:
                    break;
            }

            // obj holds a boxed value of exactly T, so the dynamic cast just unboxes it. For a T
            // with no case, such as bool, obj is still null, and the cast throws at run time
            // because null cannot become a non-nullable struct.
            return (T)(dynamic)obj;
        }

        /// <summary>
        /// Converts any object to the struct T in up to three steps: text is parsed, an exact boxed
        /// T is unboxed, and anything else is converted.
        /// </summary>
        public static T GetObjectAsPrimitive<T>(this object objValue) where T : struct
        {
            if (objValue == null) return default(T);
            if (objValue.GetType() == typeof(string)) return (objValue as string).GetStringAsPrimitive<T>();

            try
            {
                // A cast from object only unboxes a value whose boxed type is exactly T. A boxed
                // int with T long throws here and moves on to the catch.
                return (T)objValue;
            }
            catch (Exception ex)
            {
                // IConvertible values, which include the numeric types, go through
                // Convert.ChangeType, and the dynamic return turns the result into T. A value that
                // still cannot convert, such as a number too large for T, throws out of this
                // method.
                if (objValue is IConvertible)
                {
                    return (dynamic)Convert.ChangeType(objValue, typeof(T));
                }
                else
                    return (dynamic)objValue;
            }
        }

        /// <summary>
        /// Splits text into trimmed pieces for the array and list branches, preferring ';' and
        /// falling back to ','.
        /// </summary>
        private static string[] GetValues(this string strValue)
        {
            // Returning null for empty text lets callers store null rather than an empty
            // collection.
            if (string.IsNullOrEmpty(strValue)) return null;

            char[] chars = new char[] { ';', ',' };
            string[] strValues = null;
            // The first separator that yields more than one piece wins, so "a;b,c" gives "a" and
            // "b,c" and keeps the comma. When neither separator occurs, the ',' split leaves one
            // piece holding the whole text, so "7" becomes a single element.
            for (int i = 0; i < chars.Length; i++)
            {
                strValues = strValue.Split(chars[i]);
                if (strValues.Length > 1) break;
            }

            // Trimming matters most for string elements, which are stored as they are, and for
            // char, where char.Parse rejects " x" as two characters.
            for (int i = 0; i < strValues.Length; i++)
                strValues[i] = strValues[i].Trim();
            return strValues;
        }
    }
}
