/*
 * Holds one product attribute: an ID, a name, a structure type, a loosely typed value and a
 * snapshot of that value, so callers can tell whether the value changed and can roll it back.
 * SetValue fixes the attribute's Type on first use and refuses to change it later.
 * SetOriginalValue copies the current value into OriginalValue, cloning arrays, ICloneable objects
 * and enumerables so that later edits to Value do not alter the snapshot. IsValueEqual compares
 * values according to the declared Type and drives both IsValueChanged and Equals.
 * ResetToOriginalValue writes the snapshot back and takes a fresh one, while GetValue, SetValue
 * and Type share one lock.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using RenroTo.Utils;
using RenroTo.Exceptions;

using log4net;

namespace RenroTo.Models
{
    public partial class ProductAttribute
    {

        /// <summary>
        /// Becomes true on the first explicit assignment to Type; from then on, assigning a
        /// different type throws.
        /// </summary>
        private bool TypeIsSet = false;
        /// <summary>
        /// Backing store for Type; it stays null until it is set or until the getter first falls
        /// back to object.
        /// </summary>
        private Type Type_m;
        /// <summary>
        /// Guards Type_m, TypeIsSet and Value inside the accessors; Monitor locks are reentrant, so
        /// SetValue can call the Type setter while already holding this lock.
        /// </summary>
        private readonly object valueAndTypeLock = new object();
        /// <summary>
        /// Public field, so code that writes it directly, such as Clear, takes no lock and does not
        /// update Type.
        /// </summary>
        public object Value;

        public ProductAttribute() { }

        public Int16 AttributeID { get; set; }
        public String AttributeName { get; set; }
        public String StructureType { get; set; }
        /// <summary>
        /// True for any non-null Value, including an empty string or an empty collection.
        /// </summary>
        public bool IsValueSet { get { return Value != null; } }
        /// <summary>
        /// Compares the current value with the snapshot from SetOriginalValue; before any snapshot,
        /// OriginalValue is null, so any non-null value counts as changed, except an empty string
        /// when Type is string.
        /// </summary>
        public bool IsValueChanged { get { return !IsValueEqual(OriginalValue); } }
        /// <summary>
        /// Set only by SetOriginalValue, which copies mutable values and otherwise shares the
        /// reference.
        /// </summary>
        public object OriginalValue { get; private set; }

        /// <summary>
        /// Chooses a copy strategy by the runtime shape of Value; the checks run in order, so an
        /// array is handled before the ICloneable test (arrays implement ICloneable) and an
        /// ICloneable collection is handled before the IEnumerable test.
        /// </summary>
        public void SetOriginalValue<T>()
        {
            // A null snapshot means ResetToOriginalValue will later do nothing.
            if (Value == null)
            {
                OriginalValue = Value;
                return;
            }

            // A boxed primitive cannot be changed in place, so the same box is reused.
            if (Value.GetType().IsPrimitive)
            {
                OriginalValue = Value;
                return;
            }

            // Only object[] or arrays of reference types (through array covariance) match here; an
            // int[] fails the cast and falls through to the ICloneable branch.
            var valueArray = Value as object[];
            if (valueArray != null)
            {
                // An empty array is turned into null in both Value and OriginalValue; neither copy
                // branch below runs, so the method just returns.
                if (valueArray.Count() == 0)
                {
                    Value = null;
                    OriginalValue = null;
                }

                var listCopy = new List<object>();

                // The first element decides the strategy for all elements: if it is ICloneable,
                // each element is cast to ICloneable in the loop, so a later non-cloneable element
                // throws InvalidCastException.
                if (valueArray.Count() > 0 && valueArray.First() is ICloneable)
                {

                    foreach (ICloneable v in valueArray)
                    {
                        listCopy.Add(v.Clone());
                    }

                    // ToTypedArray rebuilds the copy with Value's own element type, so a string[]
                    // snapshot stays a string[] rather than becoming an object[].
                    OriginalValue = ToTypedArray(listCopy);
                }
                else if (valueArray.Count() > 0)
                {
                    // Also reached when the first element is null; each element is copied by
                    // CommonUtils.CloneObject.
                    foreach (var v in valueArray)
                    {
                        listCopy.Add(CommonUtils.CloneObject(v));
                    }

                    OriginalValue = ToTypedArray(listCopy);
                }

                return;
            }

            // Covers strings and other cloneable values, including arrays of value types such as
            // int[], whose Clone gives a shallow copy of the elements.
            if (Value is ICloneable)
            {
                OriginalValue = ((ICloneable)Value).Clone();
                return;
            }

            // For some reason, clients have trouble processing IEnumerable<T> types, so create a regular list of the same type and make it the original value
            if (Value is IEnumerable)
            {
                // The element type comes from the declared Type, not from Value, so Type must have
                // exactly one generic argument or Single throws. Type.Name holds the CLR name,
                // such as Int32, and the copy is a new List of that element type.
                switch (Type.GetGenericArguments().Single().Name)
                {
                    case "char":
                    case "Char":
                        OriginalValue = ((IEnumerable)Value).Cast<Char>().ToList();
                        break;
                    case "byte":
                    case "Byte":
                        OriginalValue = ((IEnumerable)Value).Cast<Byte>().ToList();
                        break;
                    case "short":
                    case "Int16":
                        OriginalValue = ((IEnumerable)Value).Cast<Int16>().ToList();
                        break;
                    case "int":
                    case "Int32":
                        OriginalValue = ((IEnumerable)Value).Cast<Int32>().ToList();
                        break;
                    case "long":
                    case "Int64":
                        OriginalValue = ((IEnumerable)Value).Cast<Int64>().ToList();
                        break;
                    case "UInt16":
                        OriginalValue = ((IEnumerable)Value).Cast<UInt16>().ToList();
                        break;
                    case "uint":
                        OriginalValue = ((IEnumerable)Value).Cast<UInt32>().ToList();
                        break;
                    case "UInt32":
                        OriginalValue = ((IEnumerable)Value).Cast<UInt32>().ToList();
                        break;
                    case "UInt64":
                        OriginalValue = ((IEnumerable)Value).Cast<UInt64>().ToList();
                        break;
                    case "decimal":
                    case "Decimal":
                        OriginalValue = ((IEnumerable)Value).Cast<decimal>().ToList();
                        break;
                    case "float":
                    case "Single":
                        OriginalValue = ((IEnumerable)Value).Cast<float>().ToList();
                        break;
                    case "double":
                    case "Double":
                        OriginalValue = ((IEnumerable)Value).Cast<double>().ToList();
                        break;
                    case "string":
                    case "String":
                        OriginalValue = ((IEnumerable)Value).Cast<string>().ToList();
                        break;

                    default:
                        // Element types not listed, such as Boolean or a class, end up in a
                        // List<object>, whose type differs from the source collection's type.
                        OriginalValue = ((IEnumerable)Value).Cast<object>().ToList();
                        break;

                }

                return;
            }

            // Anything neither cloneable nor enumerable is shared by reference, so in-place edits
            // to it also change the snapshot and IsValueChanged stays false.
            OriginalValue = Value;
        }

        public void Clear()
        {
            // Leaves Type fixed and OriginalValue untouched, so a cleared attribute with a
            // non-null, non-empty snapshot reports IsValueChanged.
            Value = null;
        }

        private Array ToTypedArray(List<object> items)
        {
            // The element type is read from the current Value, which must still be the source
            // array; for example, a two-item copy of a string[] gives a new string[2].
            Array typed = Array.CreateInstance(Value.GetType().GetElementType(), items.Count);
            for (int i = 0; i < items.Count; i++)
                typed.SetValue(items[i], i);
            return typed;
        }

        #region Comparisons

        /// <summary>
        /// Any object that is not a ProductAttribute, including null, is unequal.
        /// </summary>
        public override bool Equals(object other)
        {
            ProductAttribute otherAttribute = other as ProductAttribute;

            if (otherAttribute == null)
                return false;

            return this.Equals(otherAttribute);
        }


        /// <summary>
        /// All five parts must match, and the values are compared using this attribute's Type.
        /// </summary>
        public bool Equals(ProductAttribute other)
        {
            return
                this.AttributeID == other.AttributeID &&
                this.AttributeName == other.AttributeName &&
                this.Type.Equals(other.Type) &&
                this.StructureType == other.StructureType &&
                this.IsValueEqual(other.GetValue<object>());
        }

        public bool IsValueEqual(object otherValue)
        {
            // Read through GetValue so that the read takes the lock; otherValue is used as given.
            object one_value = this.GetValue<object>();
            // For string attributes, null and empty string count as equal; for example, "" against
            // null gives true.
            if (Type == typeof(string) && string.IsNullOrEmpty((string)one_value) && string.IsNullOrEmpty((string)otherValue))
                return true;
            bool one_null = (one_value == null);
            bool two_null = (otherValue == null);
            bool same = false;
            same = (one_null == two_null);
            // Goes on only when both values are non-null and are not the same reference; two nulls
            // or the identical object return true, and one null returns false.
            if (same && !one_null && one_value != otherValue)
            {
                // Primitives, strings and nullable value types use the value's own Equals, so a
                // boxed Int32 5 compared with a boxed Int64 5 is false.
                if (Type.IsPrimitive || Type == typeof(string) || Nullable.GetUnderlyingType(Type) != null)
                {
                    return one_value.Equals(otherValue);
                }
                else if (Type.IsArray || Type.IsGenericType)
                {
                    // dynamic lets one pair of variables hold each typed sequence; the explicit
                    // casts throw InvalidCastException if otherValue is not a sequence of the same
                    // element type.
                    dynamic thislist, otherlist;

                    Type oftype = null;
                    if (Type.IsArray)
                        oftype = Type.GetElementType();
                    // For a generic Type the single generic argument is used; Single throws when
                    // there are several, as with a Dictionary.
                    if (Type.IsGenericType)
                        oftype = Type.GetGenericArguments().Single();


                    switch (oftype.Name)
                    {
                        case "char":
                        case "Char":
                            thislist = (IEnumerable<char>)one_value;
                            otherlist = (IEnumerable<char>)otherValue;
                            // SequenceEqual compares elements pairwise in order, so {1,2} and
                            // {2,1} differ.
                            return Enumerable.SequenceEqual<char>(thislist, otherlist);
                        case "byte":
                        case "Byte":
                            thislist = (IEnumerable<byte>)one_value;
                            otherlist = (IEnumerable<byte>)otherValue;
                            return Enumerable.SequenceEqual<byte>(thislist, otherlist);
                        case "short":
                        case "Int16":
                            thislist = (IEnumerable<short>)one_value;
                            otherlist = (IEnumerable<short>)otherValue;
                            return Enumerable.SequenceEqual<short>(thislist, otherlist);
                        case "int":
                        case "Int32":
                            thislist = (IEnumerable<int>)one_value;
                            otherlist = (IEnumerable<int>)otherValue;
                            return Enumerable.SequenceEqual<int>(thislist, otherlist);
                        case "long":
                        case "Int64":
                            thislist = (IEnumerable<long>)one_value;
                            otherlist = (IEnumerable<long>)otherValue;
                            return Enumerable.SequenceEqual<long>(thislist, otherlist);
                        case "UInt16":
                            thislist = (IEnumerable<UInt16>)one_value;
                            otherlist = (IEnumerable<UInt16>)otherValue;
                            return Enumerable.SequenceEqual<UInt16>(thislist, otherlist);
                        case "uint":
                            thislist = (IEnumerable<UInt32>)one_value;
                            otherlist = (IEnumerable<UInt32>)otherValue;
                            return Enumerable.SequenceEqual<UInt32>(thislist, otherlist);
                        case "UInt32":
                            thislist = (IEnumerable<UInt32>)one_value;
                            otherlist = (IEnumerable<UInt32>)otherValue;
                            return Enumerable.SequenceEqual<UInt32>(thislist, otherlist);
                        case "UInt64":
                            thislist = (IEnumerable<UInt64>)one_value;
                            otherlist = (IEnumerable<UInt64>)otherValue;
                            return Enumerable.SequenceEqual<UInt64>(thislist, otherlist);
                        case "decimal":
                        case "Decimal":
                            thislist = (IEnumerable<decimal>)one_value;
                            otherlist = (IEnumerable<decimal>)otherValue;
                            return Enumerable.SequenceEqual<decimal>(thislist, otherlist);
                        case "float":
                        case "Single":
                            thislist = (IEnumerable<float>)one_value;
                            otherlist = (IEnumerable<float>)otherValue;
                            return Enumerable.SequenceEqual<float>(thislist, otherlist);
                        case "double":
                        case "Double":
                            thislist = (IEnumerable<double>)one_value;
                            otherlist = (IEnumerable<double>)otherValue;
                            return Enumerable.SequenceEqual<double>(thislist, otherlist);
                        case "string":
                        case "String":
                            thislist = (IEnumerable<string>)one_value;
                            otherlist = (IEnumerable<string>)otherValue;
                            return Enumerable.SequenceEqual<string>(thislist, otherlist);
                        default:

                            // Any other element type is read as IEnumerable<object>;
                            // reference-type sequences match through covariance and are copied to
                            // arrays so they can be compared by index.
                            object[] list1 = (one_value as System.Collections.Generic.IEnumerable<object>).ToArray();
                            object[] list2 = (otherValue as System.Collections.Generic.IEnumerable<object>).ToArray();

                            // Lengths must agree before items are compared, and the loop stops at
                            // the first unequal pair.
                            same = (same && (list1.Length == list2.Length));
                            for (int i = 0; (same && i < list1.Length); i++)
                            {
                                same = same && CommonUtils.AreRecordsEqual(list1[i], list2[i]);
                            }

                            return same;
                    }
                }
                else
                {
                    // Any other non-null type is compared by CommonUtils.AreRecordsEqual.
                    same = same && CommonUtils.AreRecordsEqual(one_value, otherValue);
                }
            }
            return same;
        }
        #endregion

        #region Accessors

        public Type Type
        {
            get
            {
                // Falls back to object lazily without setting TypeIsSet, so a later first
                // assignment of a concrete type still succeeds.
                lock (valueAndTypeLock)
                {
                    if (Type_m == null)
                    {
                        Type_m = typeof(Object);
                    }
                    return Type_m;
                }
            }
            set
            {
                lock (valueAndTypeLock)
                {
                    // Assigning the current type again does nothing and does not throw, which lets
                    // ResetToOriginalValue pass Type back in.
                    if (Type_m != value)
                    {
                        if (TypeIsSet)
                        {
                            // For example, SetValue<int>(1) followed by SetValue<long>(2) throws
                            // here, because Int32 was already fixed.
                            throw new Exception("The type cannot be changed after it is determined.");
                        }
                        TypeIsSet = true;
                        Type_m = value;
                    }
                }
            }
        }

        public T GetValue<T>()
        {
            lock (valueAndTypeLock)
            {
                // Null yields default(T), such as 0 for int; a non-null value of another type
                // throws InvalidCastException from the cast, for example a boxed Int32 read as
                // long.
                return (Value == null ? default(T) : (T)Value);
            }
        }

        public object SetValue<T>(T NewValue)
        {
            lock (valueAndTypeLock)
            {
                // Type comes from the compile-time T, not from NewValue's runtime type, so
                // SetValue<object>(5) fixes Type to object.
                Type = typeof(T);
                Value = NewValue;
                return (T)Value;
            }
        }

        /// <summary>
        /// Used for setting value when type is known
        /// </summary>
        public object SetValue(Object value, Type type)
        {
            lock (valueAndTypeLock)
            {
                // Same as the generic overload but with an explicit type, which may differ from
                // the value's runtime type.
                Type = type;
                Value = value;
                return Value;
            }
        }
        #endregion

        public override string ToString()
        {
            // Example: ID 5, name Color, empty StructureType, Type String and value red give "5
            // Color = (System.String) red". A StructureType S adds "(S) " before the type, and an
            // empty name falls back to eaid.GetMCName, then to Unknown.
            return string.Format("{0} {1} = ", AttributeID, String.IsNullOrEmpty(AttributeName) ? eaid.GetMCName(AttributeID) ?? "Unknown" : AttributeName) +
                string.Format("{0}({1}) {2}", string.IsNullOrEmpty(StructureType) ? string.Empty : string.Format("({0}) ", StructureType), Type, Value);
        }

        /// <summary>
        /// Resets the attribute back to the original value
        /// </summary>
        public void ResetToOriginalValue()
        {
            // With a null snapshot nothing is reset, so an attribute whose original was null keeps
            // its current value.
            if (OriginalValue == null)
                return;

            // Passes the current Type back in, so the Type setter does nothing and does not throw.
            SetValue(OriginalValue, Type);
            // Value now holds the snapshot object itself; taking a new snapshot gives
            // OriginalValue its own copy again, so later edits to Value do not alter it.
            SetOriginalValue<object>();
        }

    }
}
