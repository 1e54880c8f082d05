/*
 * Builds an IEqualityComparer from delegates: either a key selector used for both equality and
 * hashing, or an explicit comparison.
 */
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Utils {
    public class GenericEqualityComparer<T> : IEqualityComparer<T> {
        private Func<T, Object> hashSource { get; set; }
        private Func<T, T, Boolean> comparer { get; set; }

        public GenericEqualityComparer(Func<T, Object> fnc) :
            this((obj1, obj2) => Object.Equals(fnc(obj1), fnc(obj2)), fnc) { }

        /// <summary>
        /// The hash is always 0, so every item shares one bucket and only cmp decides equality.
        /// </summary>
        public GenericEqualityComparer(Func<T, T, Boolean> cmp) :
            this(cmp, obj => 0) { }

        public GenericEqualityComparer(Func<T, T, Boolean> cmp, Func<T, Object> fnc) {
            comparer = cmp ?? throw new NullReferenceException(nameof(cmp));
            hashSource = fnc ?? throw new NullReferenceException(nameof(hashSource));
        }

        public bool Equals(T x, T y) => comparer(x, y);

        /// <summary>
        /// A null key hashes to 0.
        /// </summary>
        public int GetHashCode(T obj) => hashSource(obj)?.GetHashCode() ?? 0;
    }
}
