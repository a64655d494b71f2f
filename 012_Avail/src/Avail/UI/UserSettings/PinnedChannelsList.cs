/*
 * Holds the ordered list of pinned channel ids, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace Avail.UI.UserSettings
{
    public class PinnedChannelsList
    {
        public List<Guid> PinnedChannels { get; set; }

        public PinnedChannelsList()
        {
            PinnedChannels = new List<Guid>();
        }
    }
}
