using System;
using System.Collections;

namespace Avail.RevitPlugin.UI.ViewModels
{
    /// <summary>
    /// Orders items by category, then by title, as a list view's custom sort.
    /// </summary>
    public class ItemCategoryAndTitleComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var first = x as ItemViewModel;
            var second = y as ItemViewModel;
            if (first == null || second == null)
            {
                return first == null ? (second == null ? 0 : -1) : 1;
            }

            var result = string.Compare(first.Category, second.Category, StringComparison.CurrentCulture);
            return result != 0 ? result : string.Compare(first.ItemTitle, second.ItemTitle, StringComparison.CurrentCulture);
        }
    }
}
