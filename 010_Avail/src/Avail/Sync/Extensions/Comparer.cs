/*
 * Adapts a comparison delegate into an IComparer<T> for APIs that take a comparer; the delegate's
 * result is returned unchanged.
 */
using System;
using System.Collections.Generic;

namespace Avail.Sync.Extensions
{
    public class Comparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> _comparer;

        public Comparer(Func<T, T, int> comparer)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            _comparer = comparer;
        }

        public int Compare(T x, T y)
        {
            return _comparer(x, y);
        }
    }
}
