/*
 * Keeps the last selected channel id and one ChannelState per channel, and starts with an empty
 * list so callers can add to it at once.
 */
using System;
using System.Collections.Generic;

namespace Avail.UI.UserSettings
{
    /// <summary>
    /// Holds the state of channels.
    /// </summary>
    public class ChannelSettings
    {
        public Guid ChannelId { get; set; }
        public List<ChannelState> ChannelStates { get; set; }

        public ChannelSettings()
        {
            ChannelStates = new List<ChannelState>();
        }
    }
}
