/*
 * Checks deep structural equality by reflection. AreEqual deals with nulls, runtime type matching,
 * primitives, strings and sequences, and hands any other object to AreObjectsEqual.
 * AreObjectsEqual walks every instance field up the inheritance chain and passes each pair of
 * field values back into AreEqual. The two methods recurse into each other until they reach
 * primitives, strings, nulls or identical references. Sequences are compared in enumeration order,
 * so element order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RenriRix.Utils.QPD
{
     public class CompareUtils
    {
        /// <summary>
        /// Returns true when both are null, or when both have the same runtime type and equal
        /// contents; differing runtime types give false even for matching values, e.g. a boxed int
        /// 1 against a boxed long 1.
        /// </summary>
        public static bool AreEqual(object first, object second)
        {
            var firstNull = first == null;
            var secondNull = second == null;
            if (firstNull != secondNull)
                return false;
            // Past this point neither argument is null, so GetType below has an object to act on.
            if (firstNull) // && secondNull
                return true;
            var firstType = first.GetType();
            var secondType = second.GetType();
            var result = firstType.Equals(secondType);

            if (result && firstNull == secondNull)
            {
                if (!firstNull)
                {
                    // This is a reference comparison on object; when both refer to the same
                    // instance the block is skipped and result stays true.
                    if (first != second)
                    {
                        // Primitives and strings use their own Equals, so boxed values compare by
                        // value rather than by reference.
                        if (firstType.IsPrimitive || firstType == typeof(string))
                            return first.Equals(second);
                        // Arrays and generic enumerables are compared element by element; a
                        // non-generic collection that is not an array falls through to field
                        // comparison instead.
                        if (firstType.IsArray || (firstType.IsGenericType && first is System.Collections.IEnumerable))
                        {
                            Type elementType = null;
                            if (firstType.IsArray)
                            {
                                elementType = firstType.GetElementType();
                            }
                            if (firstType.IsGenericType)
                            {
                                // A generic type with more than one argument, such as
                                // Dictionary<TKey,TValue>, is compared element by element as objects.
                                var genericArguments = firstType.GetGenericArguments();
                                elementType = genericArguments.Length == 1 ? genericArguments[0] : typeof(object);
                            }
                            // The element type's Name picks a typed SequenceEqual: for int[] {1,
                            // 2} against int[] {1, 2} the name is "Int32" and SequenceEqual
                            // returns true. Other element types break out to the object-based loop
                            // below.
                            var typeName = elementType.Name;
                            switch (typeName)
                            {
                                case "Char":
                                case "char":
                                    return Enumerable.SequenceEqual(first as IEnumerable<char>, second as IEnumerable<char>);
                                case "byte":
                                case "Byte":
                                    return Enumerable.SequenceEqual(first as IEnumerable<byte>, second as IEnumerable<byte>);
                                case "short":
                                case "Int16":
                                    return Enumerable.SequenceEqual(first as IEnumerable<short>, second as IEnumerable<short>);
                                case "int":
                                case "Int32":
                                    return Enumerable.SequenceEqual(first as IEnumerable<int>, second as IEnumerable<int>);
                                case "long":
                                case "Int64":
                                    return Enumerable.SequenceEqual(first as IEnumerable<long>, second as IEnumerable<long>);

                                case "UInt16":
                                    return Enumerable.SequenceEqual(first as IEnumerable<UInt16>, second as IEnumerable<UInt16>);
                                case "uint":
                                case "UInt32":
                                    return Enumerable.SequenceEqual(first as IEnumerable<UInt32>, second as IEnumerable<UInt32>);
                                case "UInt64":
                                    return Enumerable.SequenceEqual(first as IEnumerable<UInt64>, second as IEnumerable<UInt64>);
                                case "float":
                                case "Single":
                                    return Enumerable.SequenceEqual(first as IEnumerable<float>, second as IEnumerable<float>);
                                case "double":
                                case "Double":
                                    return Enumerable.SequenceEqual(first as IEnumerable<double>, second as IEnumerable<double>);
                                case "decimal":
                                case "Decimal":
                                    return Enumerable.SequenceEqual(first as IEnumerable<decimal>, second as IEnumerable<decimal>);
                                case "string":
                                case "String":
                                    return Enumerable.SequenceEqual(first as IEnumerable<string>, second as IEnumerable<string>);
                                default:
                                    break;
                            }
                            // Both sequences are materialised so their lengths can be compared
                            // before any element; a List<Foo> of 3 items against one of 2 gives
                            // false without visiting elements.
                            var firstArray = (first as System.Collections.IEnumerable).Cast<object>().ToArray();
                            var secondArray = (second as System.Collections.IEnumerable).Cast<object>().ToArray();
                            result &= firstArray.Length == secondArray.Length;
                            // The loop stops at the first mismatch because result is part of its
                            // condition. A pair matches if it is the same reference (or both
                            // null), or if both are non-null and equal field by field; one null
                            // and one non-null gives false.
                            for (int i = 0; result && i < firstArray.Length; i++)
                            {
                                result &= firstArray[i] == secondArray[i] || (firstArray[i] != null && secondArray[i] != null && AreObjectsEqual(firstArray[i], secondArray[i]));
                            }
                        }
                        else
                            result &= AreObjectsEqual(first, second);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Compares two objects field by field, sending each field value back through AreEqual, so
        /// nested objects and collections are compared as deep as their fields reach.
        /// </summary>
        static bool AreObjectsEqual(object source, object target)
        {
            if (source == target)
            {
                return true;
            }
            // Different runtime types are never equal, even when one derives from the other.
            if (!source.GetType().Equals(target.GetType()))
            {
                return false;
            }
            if (source == null && target == null)
            {
                return true;
            }
            else if (source == null || target == null)
            {
                return false;
            }

            // Walking BaseType up to object with DeclaredOnly collects each level's own fields
            // once, including private fields declared in base classes, which GetFields on the
            // derived type alone would not return.
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type type = source.GetType(); type != null; type = type.BaseType)
                fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly));
            FieldInfo[] fi = fields.ToArray();

            for (int i = 0; i < fi.Length; i++)
            {
                object objSourceValue = fi[i].GetValue(source);
                object objTargetValue = fi[i].GetValue(target);
                // Any single unequal field ends the comparison with false; a type with no instance
                // fields compares equal.
                if (!CompareUtils.AreEqual(objSourceValue, objTargetValue))
                {
                    return false;
                }
            }
            return true;
        }

    }
}
