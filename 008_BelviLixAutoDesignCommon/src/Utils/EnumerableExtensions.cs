/*
 * Adds a Distinct overload that treats items as duplicates when the selector returns equal keys,
 * and keeps the first of each.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelviLix.AutoDesign.Common.Utils {
    public static class EnumerableExtensions {
        public static IEnumerable<U> Distinct<U>(this IEnumerable<U> source, Func<U, Object> by) {
            return source.Distinct(new GenericEqualityComparer<U>(by));
        }
    }
}
