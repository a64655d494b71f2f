/*
 * Asynchronous contract for channel groups: list, fetch, create, update and delete them, add or
 * remove channels, and list a group's add-in applications; every call takes an optional
 * cancellation token.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IChannelGroupService
    {
        Task<IEnumerable<ChannelGroup>> GetChannelGroupsAsync(CancellationToken ct = default);

        Task<ChannelGroup> GetChannelGroupAsync(Guid groupId, CancellationToken ct = default);

        Task<ChannelGroup> CreateChannelGroupAsync(ChannelGroup channelGroup, CancellationToken ct = default);

        Task<ChannelGroup> UpdateChannelGroupAsync(ChannelGroup channelGroup, CancellationToken ct = default);

        /// <summary>
        /// Reports the outcome as a bool instead of returning the group.
        /// </summary>
        Task<bool> DeleteChannelGroupAsync(Guid groupId, CancellationToken ct = default);

        /// <summary>
        /// Each add and remove overload takes either group and channel objects or just their
        /// identifiers, and returns a ChannelGroup.
        /// </summary>
        Task<ChannelGroup> AddChannelAsync(ChannelGroup group, IChannel channel, CancellationToken ct = default);

        Task<ChannelGroup> AddChannelAsync(Guid groupId, Guid channelId, CancellationToken ct = default);

        Task<ChannelGroup> RemoveChannelAsync(ChannelGroup group, IChannel channel, CancellationToken ct = default);

        Task<ChannelGroup> RemoveChannelAsync(Guid groupId, Guid channelId, CancellationToken ct = default);

        Task<IEnumerable<AddinApplication>> GetApplicationsAsync(Guid groupId, CancellationToken ct = default);
    }
}
