using System;
using System.Collections.Generic;
using System.Linq;

namespace Avail.Sync.Extensions
{
    /// <summary>
    /// Set operations that compare items by a key taken from each item, e.g. changes by name only.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Items of first, then items of second whose key first does not hold; on a key clash the
        /// first occurrence is kept.
        /// </summary>
        public static IEnumerable<T> Union<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, object> keyExtractor)
        {
            return first.Union(second, new KeyEqualityComparer<T>(keyExtractor));
        }

        /// <summary>
        /// Items of first whose key second also holds.
        /// </summary>
        public static IEnumerable<T> Intersect<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, object> keyExtractor)
        {
            return first.Intersect(second, new KeyEqualityComparer<T>(keyExtractor));
        }
    }
}
