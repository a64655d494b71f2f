/*
 * Compares links by channel id, content id and query, using exact ordinal string comparison.
 */
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
	public class LinkComparer : IEqualityComparer<AVAIL.Infrastructure.Interfaces.ILink>
	{
		public bool Equals(AVAIL.Infrastructure.Interfaces.ILink x, AVAIL.Infrastructure.Interfaces.ILink y)
		{
            // A null on either side returns false, even when both are null.
            if (x == null || y == null )
                return false;

            return string.Equals(x.ChannelId, y.ChannelId) &&
                    string.Equals(x.ContentId, y.ContentId) &&
                    string.Equals(x.Query, y.Query);
        }

		public int GetHashCode(AVAIL.Infrastructure.Interfaces.ILink obj)
		{
            // Null fields hash as empty strings. A null field and an empty one hash alike, which
            // only adds collisions, since equal links still hash equal.
            string channelId = obj.ChannelId ?? string.Empty;
            string contentId = obj.ContentId ?? string.Empty;
            string query = obj.Query ?? string.Empty;

            return channelId.GetHashCode() ^ contentId.GetHashCode() ^ query.GetHashCode();   
        }
	}
}
