/*
 * Keeps a registry of conversion delegates keyed by exact (source, target) type pairs.
 * AddConversion overwrites any earlier delegate for the same pair. Every Convert overload looks up
 * the pair with the dictionary indexer, so an unregistered pair throws KeyNotFoundException and
 * base types or interfaces are never tried.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Common.Services
{
    public class TypeConversionServices : ITypeConversionServices
    {
        private Dictionary<Tuple<Type, Type>, TypeConversion> Conversions { get; } = new Dictionary<Tuple<Type, Type>, TypeConversion>();

        public void AddConversion(Type from, Type to, TypeConversion method)
        {
            Conversions[Tuple.Create(from, to)] = method;
        }

        /// <summary>
        /// The key uses the compile-time type F, not the runtime type of obj.
        /// </summary>
        public T Convert<F, T>(F obj)
        {
            var method = Conversions[Tuple.Create(typeof(F), typeof(T))];
            return (T)method(obj);
        }

        public object Convert(object obj, Type to)
        {
            // The key uses obj's runtime type, so a derived instance does not match a registration
            // made for its base type, and a null obj throws before the lookup.
            var method = Conversions[Tuple.Create(obj.GetType(), to)];
            return method(obj);
        }

        public object Convert(object obj, Type to, Type from)
        {
            var method = Conversions[Tuple.Create(from, to)];
            return method(obj);
        }
    }
}
