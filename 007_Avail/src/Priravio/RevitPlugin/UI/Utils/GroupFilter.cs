/*
 * Combines any number of object predicates into one Filter delegate that passes an item only when
 * every registered predicate accepts it. Predicates can be added or removed after Filter has been
 * handed out, and later calls see the current list.
 */
using Avail.RevitPlugin.UI.ViewModels;
using System;
using System.Collections.Generic;

namespace Avail.RevitPlugin.UI.Utils
{
    public class GroupFilter
    {
        private readonly List<Predicate<object>> _filters;

        public Predicate<object> Filter { get; private set; }

        public GroupFilter()
        {
            _filters = new List<Predicate<object>>();
            Filter = new Predicate<object>(InternalFilter);
        }

        /// <summary>
        /// Stops at the first rejecting predicate; with no predicates registered, every object
        /// passes.
        /// </summary>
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

        public void AddFilter(Predicate<object> filter)
        {
            _filters.Add(filter);
        }

        /// <summary>
        /// Only the first equal delegate is removed, so a predicate added twice must be removed
        /// twice.
        /// </summary>
        public void RemoveFilter(Predicate<object> filter)
        {
            if (_filters.Contains(filter))
            {
                _filters.Remove(filter);
            }
        }
    }
}
