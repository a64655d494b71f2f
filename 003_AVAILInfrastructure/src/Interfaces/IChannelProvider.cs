/*
 * Synchronous lookup that returns the channel for a given identifier.
 */
using System;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IChannelProvider
    {
        IChannel GetChannel(Guid channelId);
    }
}
