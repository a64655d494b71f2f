/*
 * Wraps a HashSet<T> so that adds, removes and snapshots each run under a lock on that private
 * set, letting several threads share it.
 */
using System.Collections.Generic;

namespace AVAIL.Infrastructure.Collections
{
    public class ConcurrentHashSet<T>
    {
        private HashSet<T> mHashSet;

        public ConcurrentHashSet()
        {
            mHashSet = new HashSet<T>();
        }

        public ConcurrentHashSet(IEnumerable<T> collection)
        {
            mHashSet = new HashSet<T>(collection);
        }

        public ConcurrentHashSet(IEqualityComparer<T> comparer)
        {
            mHashSet = new HashSet<T>(comparer);
        }

        public ConcurrentHashSet(IEnumerable<T> collection, IEqualityComparer<T> comparer)
        {
            mHashSet = new HashSet<T>(collection, comparer);
        }

        /// <summary>
        /// Returns false when an equal item is already present, as judged by the set's comparer.
        /// </summary>
        public bool TryAdd(T item)
        {
            lock (mHashSet)
            {
                return mHashSet.Add(item);
            }
        }

        public bool TryRemove(T item)
        {
            lock (mHashSet)
            {
                return mHashSet.Remove(item);
            }
        }

        /// <summary>
        /// Returns a new HashSet copy despite the name, so callers can enumerate it while other
        /// threads keep changing this set.
        /// </summary>
        public HashSet<T> ToList()
        {
            lock (mHashSet)
            {
                return new HashSet<T>(mHashSet);
            }
        }
    }
}
