using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Hydrogen.Net.Core.Extensions
{
    /// <summary>
    /// Two permissions count as equal when they have the same AvailUserId. Null arguments throw.
    /// </summary>
    public class ChannelPermissionComparer : IEqualityComparer<IChannelPermission>
    {
        public bool Equals(IChannelPermission x, IChannelPermission y)
        {
            return x.AvailUserId == y.AvailUserId;
        }

        public int GetHashCode(IChannelPermission obj)
        {
            return obj.AvailUserId.GetHashCode();
        }
    }

    public static class IEnumerableExtension
    {
        /// <summary>
        /// Compares counts, then checks that every item of this sequence is in the other.
        /// Duplicates are not counted: {a,a,b} and {a,b,b} compare as equal. Both sequences are
        /// enumerated more than once.
        /// </summary>
        public static bool ItemsEqual<T>(this IEnumerable<T> @this, IEnumerable<T> other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }

            if (@this.Count() != other.Count())
            {
                return false;
            }

            foreach (var item in @this)
            {
                if (!other.Contains(item))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get distinct Items separated by a distinct key selector
        /// </summary>
        /// <example>
        /// 
        /// var distinctList = list.DistinctBy(x => x.Key);
        /// 
        /// </example>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> @this,
            Func<TSource, TKey> keySelector)
        {
            // Keeps the first element for each key, in source order. The work is deferred until
            // the result is enumerated.
            var seenKeys = new HashSet<TKey>();
            foreach (var element in @this)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

        /// <summary>Creates a <see cref="T:System.Collections.Generic.HashSet`1" /> from an <see cref="T:System.Collections.Generic.IEnumerable`1" />.</summary>
        /// <param name="source">The <see cref="T:System.Collections.Generic.IEnumerable`1" /> to create a <see cref="T:System.Collections.Generic.HashSet`1" /> from.</param>
        /// <param name="comparer">The <see cref="T:System.Collections.Generic.IEqualityComparer`1" /> to compare values.</param>
        /// <typeparam name="T">The type of the elements of <paramref name="source" />.</typeparam>
        /// <returns>A <see cref="T:System.Collections.Generic.HashSet`1" /> that contains elements from the input sequence.</returns>
        /// <exception cref="T:System.ArgumentNullException">
        ///   <paramref name="source" /> is <see langword="null" />.</exception>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer = null)
        {
            // A null comparer means the default equality comparer is used.
            return new HashSet<T>(source, comparer);
        }
    } 
}
