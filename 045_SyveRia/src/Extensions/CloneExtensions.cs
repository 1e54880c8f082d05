using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Force.DeepCloner;

namespace SyveRia.Extensions
{
    public static class CloneExtensions
    {
        /// <summary>
        /// Makes a shallow clone of any object
        /// </summary>
        public static T ShallowClone<T>(this T obj) => (T) obj.GetType()
            .GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(obj, null);

        /// <summary>
        /// Makes a deep copy of any object
        /// </summary>
        public static T DeepClone<T>(this T obj) => obj.DeepCopierCopy();

        /// <summary>
        /// Makes a deep copy of any object
        /// </summary>
        public static T DeepCopierCopy<T>(this T obj) => DeepCopy.DeepCopier.Copy(obj);

        /// <summary>
        /// Makes a forced deep clone of any object
        /// </summary>
        public static T ForceDeepClone<T>(this T obj) => DeepClonerExtensions.DeepClone(obj);
        /// <summary>
        /// Custom reflection clone that returns default instead of throwing on failure.
        /// </summary>
        public static T SyveRiaClone<T>(this T obj) => DeepCloneObject(obj);

        private static T DeepCloneObject<T>(T original, Dictionary<object, object> clones = null)
        {
            try
            {
                // The runtime type is used so fields of derived classes are copied too.
                if (original is null) return default(T);
                return (T) DeepCloneObject(original, original?.GetType() ?? typeof(T));
            }
            catch (Exception e)
            {
                // Any failure yields default, so a null result may mean either null input or a
                // failed clone.
                return default(T);
            }
        }

        static object DeepCloneObject(object original, Type type, Dictionary<object, object> clones = null)
        {
            try
            {

                if (original == null) return null;
                
                // Value types and System types other than collections are shared, not copied, so
                // strings stay shared while lists, arrays and dictionaries are cloned.
                if (ShouldReturnOriginal(type, original)) return original;

                if (clones == null) clones = new Dictionary<object, object>();

                // The clones map keeps shared references shared and stops cycles from recursing
                // forever.
                if (clones.ContainsKey(original)) return clones[original];

                // An array has no constructor and no fields holding its elements, so it is copied
                // whole.
                var clone = type.IsArray ? ((Array) original).Clone() : ConstructType(type);

                // Registered before copying fields so a cycle back to original resolves to this
                // clone.
                clones.Add(original, clone);

                // Reference elements of an array are then cloned in turn; value elements were
                // copied with it.
                if (clone is Array array && !type.GetElementType().IsValueType)
                    for (var i = 0; i < array.Length; i++)
                        array.SetValue(DeepCloneObject(array.GetValue(i), array.GetValue(i)?.GetType(), clones), i);

                // Fields declared on this type and on each of its base classes are read, private
                // ones included.
                var fields = new List<FieldInfo>();
                for (var t = type; t != null; t = t.BaseType)
                    fields.AddRange(t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));

                foreach (var field in fields)
                {
                    var fieldValue = field.GetValue(original);

                    if (fieldValue == null)
                    {
                        field.SetValue(clone, null);
                        continue;
                    }

                    var fieldType = fieldValue.GetType();

                    if (clones.ContainsKey(fieldValue)) field.SetValue(clone, clones[fieldValue]);
                    else
                    {
                        var fieldClone = DeepCloneObject(fieldValue, fieldType, clones);
                        clones[fieldValue] = fieldClone;
                        field.SetValue(clone, fieldClone);
                    }
                }

                return clone;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        private static bool ShouldReturnOriginal(Type type, object original)
        {
            // Value types are returned as is since boxing already copies them; reference fields
            // inside structs stay shared.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType) return true;
            // Collections (arrays included, whatever their namespace) are cloned; a string, though
            // enumerable, is immutable and shared.
            if (original is System.Collections.IEnumerable && !(original is string)) return false;
            // A type with no namespace makes Namespace null and throws here, which the caller
            // turns into a null clone.
            if (type.Namespace.StartsWith("System.Reflection")) return true;
            if (type.Namespace.StartsWith("System")) return true;
            return false;
        }

        private static object ConstructType(Type type)
        {
            object clone = null;
            var ctors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic)
                .ToList();
            // A parameterless constructor, even non-public, is preferred.
            if (ctors.FirstOrDefault(ctor => (ctor.GetParameters()?.Length ?? 0) == 0) != null)
                clone = Activator.CreateInstance(type,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, null, null);
            else if (ctors.Count > 0)
            {
                var pis = ctors.ConvertAll(ctor =>
                {
                    var pi = ctor.GetParameters();
                    return (n: pi.Length, pi, ctor);
                });
                var minArgsCount = pis.Min(t => t.n);
                var ctorParams = pis.First(t => t.n == minArgsCount).pi.ToList();
                // Parameters without defaults are filled by recursively constructing their types;
                // values are then overwritten by the field copy.
                var args = ctorParams.ConvertAll(x => x.HasDefaultValue ? x.DefaultValue : ConstructType(x.ParameterType)).ToArray();
                clone = Activator.CreateInstance(type, args);
            }

            // Null when the type has no instance constructors, such as an interface or abstract
            // type.
            return clone;
        }
    }
}
