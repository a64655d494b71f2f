using System;
using System.Collections.Generic;

namespace Avail.UI.Helpers
{
    /// <summary>
    /// Combines any number of predicates into one that passes an item only when every predicate
    /// does; with no predicate added, every item passes. Filter stays the same delegate, so a view
    /// can keep it while predicates are added.
    /// </summary>
    public class GroupFilter
    {
        private readonly List<Predicate<object>> _filters = new List<Predicate<object>>();

        public GroupFilter()
        {
            Filter = InternalFilter;
        }

        public Predicate<object> Filter { get; }

        public void AddFilter(Predicate<object> filter)
        {
            _filters.Add(filter);
        }

        private bool InternalFilter(object o)
        {
            foreach (var filter in _filters)
            {
                if (!filter(o))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
