using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class ObjectExtensions
    {
        /// <summary>
        /// Creates a derived object from the base
        /// </summary>
        /// <typeparam name="TBase"></typeparam>
        /// <typeparam name="TDerived"></typeparam>
        /// <param name="tBase"></param>
        /// <param name="bindingFlags"></param>
        /// <returns></returns>
        public static TDerived ToDerived<TBase, TDerived>(
            this TBase tBase,
            BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public
        ) where TDerived : TBase, new()
        {
            var derived = new TDerived();

            var allProperties = typeof(TBase).GetProperties(bindingFlags);
            foreach (var property in allProperties)
            {
                if (property.CanRead && property.CanWrite)
                {
                    // Uses the same-named property of TDerived under the same flags, or the base
                    // declaration when TDerived does not expose it.
                    (typeof(TDerived).GetProperty(property.Name, bindingFlags) ?? property).SetValue(derived, property.GetValue(tBase));
                }
            }

            return derived;
        }


        /// <summary>
        /// Casts the object to given type if possible.
        /// </summary>
        /// <typeparam name="T">The type to cast to.</typeparam>
        /// <returns></returns>
        /// <exception cref="InvalidCastException">
        /// Thrown if we cannot cast the object O to given type T.
        /// </exception>
        public static T CastTo<T>(this object obj)
        {
            // A null obj gives the default of T through CastTo.
            return (T)obj.CastTo(typeof(T));
        }


        /// <summary>
        /// Attempts to cast the object to given type. This will allow us to check
        /// if a conversion is possible without needing try-catch clause.
        /// </summary>
        /// <param name="toType">The type to cast to.</param>
        /// <param name="casted">Value of object O cast into the given type, or null.</param>
        /// <returns></returns>
        public static bool TryCastTo(this object obj, Type toType, out object casted)
        {
            // Any exception from the conversion, including overflow or format errors, becomes a
            // false result.
            try
            {
                casted = obj.CastTo(toType);
                return true;
            }
            catch (Exception)
            {
                casted = null;
                return false;
            }
        }


        /// <summary>
        /// Cast object to given type.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="toType"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown if object is a primitive type and the target type is not supported.
        /// </exception>
        /// <exception cref="InvalidCastException">
        /// Thrown if we cannot cast the object O to given type T.
        /// </exception>
        public static object CastTo(this object obj, Type toType)
        {
            // Reference types get null, value types their zero value, e.g. 0 for int.
            if (obj == null)
            {
                // Null value type returns default value type.
                return toType.GetDefault();
            }

            var type = obj.GetType();
            if (type == toType)
            {
                return obj;
            }

            if (type.IsPrimitive)
            {
                // Type.Name is the CLR name such as "Int32", so the C# keyword labels never match;
                // they are kept as aliases.
                switch (toType.Name)
                {
                case "char":
                case "Char":
                    // Convert throws OverflowException for out-of-range values, e.g. 300 to byte.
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
                    // Bool and other primitive targets outside this list end here.
                    throw new ArgumentOutOfRangeException("Unsupported primitive type conversion " + toType.Name);
                }
            }
            else
            {
                // Convert.ChangeType requires obj to implement IConvertible unless it already is
                // toType.
                return Convert.ChangeType(obj, toType);
            }
        }


        /// <summary>
        /// Gets the default value of the given type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object GetDefault(this Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get item type from an array or a constructed generic type.
        /// <para>
        /// For arrays the element type is returned, e.g. the item type of int[] is int.
        /// </para>
        /// <para>
        /// For constructed generic types the first generic argument is returned,
        /// e.g. List{Tuple{string, int}} returns Tuple{string, int}.
        /// </para>
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Type GetItemType(this Type type)
        {
            if (type == null)
            {
                return null;
            }

            if (type.IsArray)
            {
                return type.GetElementType();
            }
            else if (type.GetTypeInfo().IsGenericType && !type.GetTypeInfo().IsGenericTypeDefinition)
            {
                // For a generic with several arguments only the first is used, e.g.
                // Dictionary<string,int> gives string.
                if (type.GenericTypeArguments.Length > 0)
                {
                    // Get the first nested type, type for the list.
                    return type.GenericTypeArguments[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Clone an object deeply.
        /// </summary>
        public static T2 Clone<T1, T2>(this T1 obj)
        {
            // The type map sends the static source type to T2, so the clone is built as T2 and
            // must have a parameterless constructor.
            return (T2)Clone(
                obj, typeMap: new Dictionary<Type, Type> { { typeof(T1), typeof(T2) } }
            );
        }

        /// <summary>
        /// Clone an object deeply.
        /// </summary>
        public static T Clone<T>(this T obj)
        {
            object source = obj;
            return (T)Clone(
                source, typeMap: new Dictionary<Type, Type> { { source?.GetType() ?? typeof(T), source?.GetType() ?? typeof(T) } }
            );
        }

        public static T2 Clone<T1, T2>(this T1 obj, Dictionary<Type, Type> typeMap)
        {
            return (T2)obj.Clone(typeMap);
        }

        public static object Clone<T>(this T obj, Dictionary<Type, Type> typeMap)
        {
            return obj.Clone(typeMap, new Dictionary<object, object>());
        }
        
        /// <summary>
        /// Recursive deep clone; referenceMap keeps one clone per source object so shared and
        /// circular references stay shared instead of recursing forever.
        /// </summary>
        private static object Clone<T>(this T obj, Dictionary<Type, Type> typeMap, Dictionary<object, object> referenceMap)
        {
            // Casting a null to a type doesn't work.
            // Return nil object if object is null.
            if (obj == null)
            {
                return null;
            }

            // Inside the recursion T is object, so the map is keyed by the static type only at the
            // top call.
            Type sourceType = typeof(T);

            Type mappedType;
            if (!typeMap.TryGetValue(sourceType, out mappedType))
            {
                // E.g. IAnyObject : Interface where full implementation is AnyObject.
                if (sourceType.IsInterface && sourceType.Name[0] == 'I')
                {
                    // The convention drops the leading I; Type.GetType with a bare name finds
                    // nothing without a namespace, so the fallback below takes over.
                    mappedType = Type.GetType(sourceType.Name.Substring(1));
                }
                else
                {
                    mappedType = obj?.GetType();
                }

                if (mappedType == null)
                {
                    // Falls back to the declared type when no mapping is found.
                    mappedType = sourceType;
                }

            }
            // The target type can be mapped.
            
            Type type = mappedType;

            // Value types don't need cloning.
            if (type.IsValueType)
            {
                // Value types are copied by boxing, so no deeper clone is needed.
                return obj;
            }

            // It is a reference type. Pause- what is the actual reference type that does not have a generic type to use?
            // Good question. The reference types are defined at compile time in Visual Studio; but at runtime we
            // need to find out what is the referred concrete type. We can use refection to dynamically look what
            // values there are inside the current reference object.
            
            var innerType = type.GetItemType();
            if (innerType != null)
            {
                // Handle List<T> and the common enumerable, collection and list interfaces.
                if (type.Namespace.StartsWith("System.Collections"))
                {
                    // Matches names only, so the generic and non-generic forms share one branch;
                    // the clone is always a List of the item type.
                    if (type.Name == typeof(IEnumerable).Name || type.Name == typeof(IEnumerable<>).Name ||
                        type.Name == typeof(ICollection).Name || type.Name == typeof(ICollection<>).Name ||
                        type.Name == typeof(IList).Name || type.Name == typeof(IList<>).Name ||
                        type.Name == typeof(List<>).Name)
                    {
                        IList targetCollection = CreateListFromType(innerType, 0) as IList;

                        // call GetEnumerator as method call
                        IEnumerator original = ((IEnumerable)(object)obj).GetEnumerator();

                        int index = 0;
                        while (original.MoveNext())
                        {
                            // Items are cloned through the object overload and share the same
                            // reference map.
                            object item = original.Current.Clone(typeMap, referenceMap);
                            targetCollection.Add(item);
                            ++index;
                        }
                        return targetCollection;
                    }
                }
                // Other generic or array types, e.g. arrays or dictionaries, are not supported and
                // throw.
                throw new ArgumentOutOfRangeException("type.GetCompatibleArrayItemType()",
                    string.Format("Support for Enumerable<T> of type {0}<{1}> has not been implemented.", type, innerType));
            }

            // Types from System or Microsoft should never be cloned.
            if (type.Namespace == "System" || type.Namespace.StartsWith("System.") ||
               type.Namespace.StartsWith("Microsoft."))
            {
                // Framework types such as string are returned by reference.
                return obj;
            }

            // Ensure that we can refer recursively to same object multiple times.
            // As long as we have a reference in map, return it.
            if (referenceMap.ContainsKey(obj))
            {
                return referenceMap[obj];
            }

            // Create a new instance of the object.
            var newObject = Activator.CreateInstance(type);

            // Map the reference old to new instance. This is done
            // to ensure that we don't endlessly try to reference back
            // to an already created instance.
            referenceMap.Add(obj, newObject);

            // Loop through all of the properties of the object.
            // Handle them one-by-one.
            var sourceProperties = type.GetProperties();
            foreach (PropertyInfo prop in sourceProperties)
            {
                PropertyInfo targetProperty = type.GetProperty(prop.Name);
                // Read-only properties are skipped; the new instance keeps its constructor value.
                if (targetProperty.SetMethod == null) continue;
                    
                // Indexed properties would throw here, as GetValue gets no index.
                object oldFieldValue = prop.GetValue(obj);

                var propValue = oldFieldValue.Clone(typeMap, referenceMap);

                targetProperty?.SetValue(newObject, propValue);
            }

            return newObject;
        }


        public static object CreateListFromType(Type type, Array values)
        {
            var generic = typeof(List<>).MakeGenericType(type);
            // Passes the array to the List constructor that takes an IEnumerable, so the list
            // holds the array's values.
            return Activator.CreateInstance(generic, values);
        }

        public static object CreateListFromType(Type type, int length = 0)
        {
            Array arr = Array.CreateInstance(type, length);
            var generic = typeof(List<>).MakeGenericType(type);
            // A length of n yields n default items, not a capacity, e.g. 3 for int gives 0,0,0.
            return Activator.CreateInstance(generic, arr);
        }
        
        /// <summary>
        /// This method is used to copy values that do not exist in fully reflected accessors.
        /// <para>
        /// This way preexisting base type values may be copied to/from a derived value type.
        /// </para>
        /// </summary>
        /// <param name="to"></param>
        /// <param name="from"></param>
        /// <param name="type"></param>
        /// <param name="cloneValues"></param>
        public static void CopyValuesFrom(
            this object to,
            object from,
            Type type,
            bool cloneValues = true
        )
        {
            if (from != null)
            {
                // A null source leaves the target unchanged.
                from.CopyValuesTo(to, type, cloneValues);
            }
        }


        public static void CopyValuesTo(
            this object from,
            object to,
            Type type,
            bool cloneValues = true
        )
        {
            if (from == null || to == null)
            {
                return;
            }

            var toType = to.GetType();
            var fromType = from.GetType();

            // Both objects must be type or derive from or implement it; otherwise nothing is
            // copied, with no error.
            if (toType != type && !toType.IsSubclassOf(type) && !type.IsAssignableFrom(toType))
            {
                return;
            }

            if (fromType != type && !fromType.IsSubclassOf(type) && !type.IsAssignableFrom(fromType))
            {
                return;
            }

            // We will always use instanced properties that can be both public or internal.
            // Static and complex membrer properties are not copied as per definition here.
            var bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
            var allProperties = type.GetProperties(bindingFlags);
            
            // Copy all known properties that actually exists. Unknown properties won't be
            // copied unless the property values are non-arbitrary, in which case we can 
            // explicitly have custom getters.
            foreach (var property in allProperties)
            {
                // Matches by name and property type; a property not found that way is used
                // through its declaration on type.
                var fromProperty = fromType.GetProperty(property.Name, property.PropertyType) ?? property;
                var toProperty = toType.GetProperty(property.Name, property.PropertyType) ?? property;
                if (fromProperty.CanRead && toProperty.CanWrite)
                {
                    object val = fromProperty.GetValue(from);
                    if (cloneValues)
                    {
                        // Cloning uses the object overload, so the clone takes the runtime type of
                        // the value.
                        val = val.Clone();
                    }
                    toProperty.SetValue(to, val);
                }
            }
        }
    }
}
