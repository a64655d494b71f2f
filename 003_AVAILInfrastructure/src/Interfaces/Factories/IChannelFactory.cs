using System;

namespace AVAIL.Infrastructure.Interfaces.Factories
{
    /// <summary>
    /// Builds new channel objects; nothing is saved until the channel is passed to
    /// IChannelService.CreateChannelAsync.
    /// </summary>
    public interface IChannelFactory
    {
        IChannel CreateChannel(string name, string description, bool isGlobal, Guid creatorUserId, string creatorEmail);
    }
}
