/*
 * Holds the channel list sort choice, which starts as ListSort.All from a read-only default.
 */
using Avail.UI.ViewModels;

namespace Avail.UI.UserSettings
{
    public class ChannelListSettings
    {
        private readonly ListSort mListSort = ListSort.All;
        public ListSort ListSettings { get; set; }

        public ChannelListSettings()
        {
            ListSettings = mListSort;
        }
    }
}
