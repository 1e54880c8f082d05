/*
 * Adds a Distinct overload that takes a key selector and hands it to a GenericEqualityComparer,
 * which LINQ's Distinct then uses to decide which items are duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviLix.AutoDesign.Common.Utils;

namespace BelviLix.AutoDesign.Common.Extensions
{
    internal static class EnumerableExtensions
    {
        public static IEnumerable<U> Distinct<U>(this IEnumerable<U> source, Func<U, object> by)
        {
            return source.Distinct(new GenericEqualityComparer<U>(by));
        }
    }
}
