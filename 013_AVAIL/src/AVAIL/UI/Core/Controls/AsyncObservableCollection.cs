using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace AVAIL.UI.Core.Controls
{
    /// <summary>
    /// ObservableCollection that may be changed from any thread: a change made off the thread that
    /// created it (when that thread had a SynchronizationContext, e.g. the UI thread) is carried
    /// out on that thread, so its change events reach bindings there.
    /// </summary>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        private void OnContext(Action change)
        {
            if (_context == null || SynchronizationContext.Current == _context)
            {
                ApplyChange(change);
            }
            else
            {
                _context.Send(_ => ApplyChange(change), null);
            }
        }

        /// <summary>
        /// Runs one change on the thread chosen by OnContext.
        /// </summary>
        protected virtual void ApplyChange(Action change)
        {
            change();
        }

        protected override void InsertItem(int index, T item)
        {
            OnContext(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            OnContext(() => base.RemoveItem(index));
        }

        protected override void SetItem(int index, T item)
        {
            OnContext(() => base.SetItem(index, item));
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            OnContext(() => base.MoveItem(oldIndex, newIndex));
        }

        protected override void ClearItems()
        {
            OnContext(() => base.ClearItems());
        }
    }
}
