using System;
using System.Collections.Generic;

namespace AVAIL.Infrastructure
{
    /// <summary>
    /// One tier of key cards for a channel; tiers are shown in SortOrder, starting at 1. The item
    /// sizes are strings, and ItemWidth may be "Auto".
    /// </summary>
    public class KeyCardLayout
    {
        public Guid Id { get; set; }
        public Guid ChannelId { get; set; }
        public Guid AccountId { get; set; }
        public int SortOrder { get; set; }
        public string Tagkey { get; set; }
        public Layout Layout { get; set; }
        public string ItemHeight { get; set; }
        public string ItemWidth { get; set; }
        public CornerStyle CornerStyle { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public List<KeyCard> KeyCards { get; set; } = new List<KeyCard>();
    }
}
