/*
 * Treats two search items as equal only when both are channel-parameter items with the same
 * channel id and text. Any other pair of non-null items is unequal, so the comparer only
 * deduplicates channel tags.
 */
using System.Collections.Generic;

namespace Avail.UI.ViewModels
{
    public class ChannelTagSearchItemComparer : IEqualityComparer<SearchItem>
    {
        public bool Equals(SearchItem x, SearchItem y)
        {
            if (x == null && y == null)
                return true;
            else if (x == null || y == null)
                return false;
            else if (x.ItemType.Equals(SearchItemType.ChannelParameter) && y.ItemType.Equals(SearchItemType.ChannelParameter) && x.Channel.Id.Equals(y.Channel.Id) && x.Text.Equals(y.Text))
                return true;
            else
                return false;
        }

        public int GetHashCode(SearchItem obj)
        {
            return obj.ItemType.GetHashCode() ^ obj.Channel.GetHashCode() ^ obj.Text.GetHashCode();
        }
    }
}
