/*
 * Removes duplicates from a sequence by a per-item key, passing the key selector to a
 * GenericEqualityComparer that LINQ's Distinct then uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<U> Distinct<U>(this IEnumerable<U> source, Func<U, object> by)
        {
            return source.Distinct(new GenericEqualityComparer<U>(by));
        }
    }
}
