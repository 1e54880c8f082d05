/*
 * Stores a fixed-length array of T with at least two entries and exposes it through an indexer,
 * enumeration and a copying ToArray. Equality accepts any IVector<T> and compares element type,
 * dimension count and the elements in order. The hash code mixes the same three parts. The ==
 * operator routes through Equals.
 */
using BelviLix.AutoDesign.Math.Extensions;
using BelviLix.AutoDesign.Math.Interfaces.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Math.Models.Base
{
    /// <summary>
    /// Represents an arbitrary vector.
    /// </summary>
    public abstract class Vector<T> : IVector<T>
    {
        public T this[int index]
        {
            get => Values[index];
            set => Values[index] = value;
        }

        public Type Type { get; }
        public int Dimensions { get; }

        private T[] Values { get; }

        public Vector(int dimensions)
        {
            Type = typeof(T);

            // Zero, negative or one dimension is rejected, so the smallest vector has two entries;
            // a null array arrives here as -1 and is rejected too.
            if (dimensions <= 1)
                throw new ArgumentException($"Value ({dimensions}) must be greater than 1.", nameof(dimensions));

            Dimensions = dimensions;

            Values = new T[Dimensions];
        }

        /// <summary>
        /// Passing -1 for a null array makes the other constructor throw ArgumentException before
        /// the copy loop dereferences values.
        /// </summary>
        public Vector(params T[] values) : this(values != null ? values.Length : -1)
        {
            for (int i = 0; i < Dimensions; i++)
                Values[i] = values[i];
        }

        public override bool Equals(object obj)
        {
            return obj is IVector<T> vector
                && Equals(vector);
        }

        /// <summary>
        /// LINQ ToArray returns a new array, so writing to it leaves this vector unchanged.
        /// </summary>
        public T[] ToArray() => Values.ToArray();
            

        public bool Equals(IVector<T> other) => other != null
                && Type == other.Type
                && Dimensions == other.Dimensions
                && this.SequenceEqual(other);

        protected bool Equals(Vector<T> other) => Equals((IVector<T>)other);

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Type);
            hash.Add(Dimensions);
            foreach (var value in Values)
                hash.Add(value);
            return hash.ToHashCode();
        }
        
        public static bool operator ==(Vector<T> a, Vector<T> b)
        {
            // Two nulls compare equal; a non-null b compares itself against null, which gives
            // false.
            if (a is null)
                return b?.Equals(a) ?? true;

            return a.Equals(b);
        }

        public static bool operator !=(Vector<T> a, Vector<T> b) => !(a == b);

        public IEnumerator<T> GetEnumerator() => Values.AsEnumerable().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => Values.ToVectorString();
    }
}
