using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace AVAIL.Infrastructure.Collections
{
	/// <summary>
	/// Represents a dynamic data collection that provides notifications when items get added, removed, or when the whole list is refreshed.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class RangeObservableCollection<T> : ObservableCollection<T>
	{
		private bool _suppressNotification;

		/// <summary>
		/// While a bulk operation runs, the per-item events are swallowed so that listeners get one
		/// Reset at the end instead of one event per item.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (!_suppressNotification)
				base.OnCollectionChanged(e);
		}

		/// <summary>
		/// Adds the elements of the specified collection to the end of the <see cref="ObservableCollection{T}"/>.
		/// </summary>
		public void AddRange(IEnumerable<T> list)
		{
			if (list is null)
				throw new ArgumentNullException("list");

			// Notifications stay off for the whole loop. If enumerating the list or adding an item
			// throws, the flag stays true and later events are suppressed as well.
			_suppressNotification = true;

			foreach (T item in list)
			{
				Add(item);
			}
			_suppressNotification = false;
			// A Reset tells bound views to re-read the whole collection. It is raised even when
			// the list was empty.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Removes the first occurence of each item in the specified collection from the <see cref="ObservableCollection{T}"/>.
		/// </summary>
		public void RemoveRange(IEnumerable<T> list)
		{
			if (list is null)
				throw new ArgumentNullException("list");

			_suppressNotification = true;

			foreach (T item in list)
			{
				// Items that are not in the collection are skipped silently, and only the first
				// match of each is removed.
				Remove(item);
			}
			_suppressNotification = false;
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>
		/// Same as Clear but followed by an explicit Reset, after the flag is cleared.
		/// </summary>
		public void ClearAll()
		{
			_suppressNotification = true;
			Clear();
			_suppressNotification = false;
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

	}
}
