/*
 * Handles one content item for a user, given an analytics tracking id.
 */
using System;

namespace Avail.Stream
{
    public interface IStreamProcessingStrategy
    {
        void Handle(Guid availUserId, IStreamContent streamContent, string analyticsTrackingId);
    }
}
