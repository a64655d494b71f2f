using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// An add-in application and the channel groups assigned to it, in their SortOrder.
    /// </summary>
    public class AddinApplication
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public DateTime DateCreated { get; set; }
        public List<ChannelGroup> ChannelGroups { get; set; } = new List<ChannelGroup>();
    }
}
