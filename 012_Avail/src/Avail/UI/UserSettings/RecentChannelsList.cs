/*
 * Holds the ordered list of recent channel ids, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace Avail.UI.UserSettings
{
    public class RecentChannelsList
    {
        public List<Guid> RecentChannels { get; set; }

        public RecentChannelsList()
        {
            RecentChannels = new List<Guid>();
        }
    }
}
