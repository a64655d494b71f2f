/*
 * Points at a channel, an optional content item and a query, stored as strings.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
	public class Link : ILink
	{
        public string ChannelId { get; set; }
        public string ContentId { get; set; }
        public string Query { get; set; }

        public Link() { }

		public Link(IChannel channel, IContent content = null, string query = "")
            : this()
        {
            // A null channel or content gives an empty string, not null, so a Link from nulls
            // compares equal to another built the same way.
            ChannelId = channel != null ? channel.Id.ToString() : string.Empty;
            ContentId = content != null ? content.Id.ToString() : string.Empty;
            Query = query;
        }
    }
}
