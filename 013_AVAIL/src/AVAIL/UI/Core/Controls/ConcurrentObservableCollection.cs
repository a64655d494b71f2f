using System;
using System.Collections.Generic;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// AsyncObservableCollection whose changes are also serialized by a lock, so threads that
    /// change it without a SynchronizationContext do not interleave. The lock is taken on the
    /// thread that carries out the change, never while waiting for the creating thread.
    /// </summary>
    public class ConcurrentObservableCollection<T> : AsyncObservableCollection<T>
    {
        private readonly object _sync = new object();

        public ConcurrentObservableCollection()
        {
        }

        public ConcurrentObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected override void ApplyChange(Action change)
        {
            lock (_sync)
            {
                change();
            }
        }
    }
}
