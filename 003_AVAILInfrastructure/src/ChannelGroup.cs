using System;
using System.Collections.Generic;
using AVAIL.Infrastructure.Models;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// A coloured, ordered group of channels. Channels starts as an empty list, so a group built
    /// in code can be searched for members without a null check.
    /// </summary>
    public class ChannelGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Color { get; set; }
        public string TextColor { get; set; }
        public int SortOrder { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public List<V2Channel> Channels { get; set; } = new List<V2Channel>();
    }
}
