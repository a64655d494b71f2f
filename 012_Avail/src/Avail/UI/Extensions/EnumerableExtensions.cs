using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Avail.UI.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Position of the first item equal to the given one; -1 when there is none.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            var index = 0;
            foreach (var each in source)
            {
                if (comparer.Equals(each, item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        /// <summary>
        /// Adds the items one by one, each raising its own change notification.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// The paths to give an index job: blank entries are left out and the others trimmed; a
        /// null list gives an empty one.
        /// </summary>
        public static IList<string> IndexTransform(this IList<string> paths)
        {
            var list = new List<string>();
            if (paths == null)
            {
                return list;
            }

            foreach (var path in paths)
            {
                if (!string.IsNullOrWhiteSpace(path))
                {
                    list.Add(path.Trim());
                }
            }
            return list;
        }
    }
}
