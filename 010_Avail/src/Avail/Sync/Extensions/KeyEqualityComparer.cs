/*
 * Equality comparer driven either by a pair delegate or by a key extractor; when both are given,
 * Equals uses the delegate and GetHashCode uses the key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Avail.Sync.Extensions
{
    public class KeyEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> comparer;
        private readonly Func<T, object> keyExtractor;

        public KeyEqualityComparer(Func<T, object> keyExtractor)
            : this(keyExtractor, null)
        {
        }

        public KeyEqualityComparer(Func<T, T, bool> comparer)
            : this(null, comparer)
        {
        }

        public KeyEqualityComparer(Func<T, object> keyExtractor, Func<T, T, bool> comparer)
        {
            this.keyExtractor = keyExtractor;
            this.comparer = comparer;
        }

        public bool Equals(T x, T y)
        {
            if (comparer != null)
            {
                return comparer(x, y);
            }

            var xVal = keyExtractor(x);
            // Keys that are reference-type sequences, such as string[] through covariance, compare
            // element by element; an int[] key is not IEnumerable<object> and falls through to
            // Equals.
            if (xVal is IEnumerable<object>)
            {
                return ((IEnumerable<object>) xVal).SequenceEqual((IEnumerable<object>) keyExtractor(y));
            }

            return xVal.Equals(keyExtractor(y));
        }

        public int GetHashCode(T obj)
        {
	        
            if (keyExtractor == null)
            {
                // Without an extractor the hash comes from the lower-cased ToString text.
                return (obj.ToString().ToLower()).GetHashCode();
            }

            var val = keyExtractor(obj);
            if (val is IEnumerable<object>)
            {
                // XOR of element hashes ignores order: element hashes 5 and 3 give 6 either way.
                return ((IEnumerable<object>) val)
                                 .Select(x => x.GetHashCode())
                                 .Aggregate(0, (x, y) => x ^ y);
            }

            return val.GetHashCode();
        }
    }
}
