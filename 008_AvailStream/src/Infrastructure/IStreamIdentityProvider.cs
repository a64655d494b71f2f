/*
 * Maps a user Guid to an analytics tracking id string.
 */
using System;

namespace Avail.Stream.Infrastructure
{
    public interface IStreamIdentityProvider
    {
        string GetAnalyticsTrackingId(Guid availUserId);
    }
}
