using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Channel groups over the web API. Every call builds a fresh AvailClient from the current
    /// local credentials.
    /// </summary>
    public class ChannelGroupService : AServiceBase, IChannelGroupService
    {
        #region constructors
        public ChannelGroupService(ILoginService loginService) : base(loginService)
        {
        }
        #endregion

        #region methods
        private ChannelGroupsClient CreateClient()
        {
            return Clients().ChannelGroups;
        }

        public Task<IEnumerable<ChannelGroup>> GetChannelGroupsAsync(CancellationToken ct = default)
        {
            return CreateClient().GetChannelGroupsAsync(ct);
        }

        public Task<ChannelGroup> GetChannelGroupAsync(Guid groupId, CancellationToken ct = default)
        {
            return CreateClient().GetChannelGroupAsync(groupId, ct);
        }

        public Task<ChannelGroup> CreateChannelGroupAsync(ChannelGroup channelGroup, CancellationToken ct = default)
        {
            return CreateClient().CreateChannelGroupAsync(channelGroup, ct);
        }

        public Task<ChannelGroup> UpdateChannelGroupAsync(ChannelGroup channelGroup, CancellationToken ct = default)
        {
            return CreateClient().UpdateChannelGroupAsync(channelGroup, ct);
        }

        /// <summary>
        /// False when the server refuses the delete (e.g. no such group).
        /// </summary>
        public Task<bool> DeleteChannelGroupAsync(Guid groupId, CancellationToken ct = default)
        {
            return SucceedsAsync(() => CreateClient().DeleteChannelGroupAsync(groupId, ct));
        }

        public Task<ChannelGroup> AddChannelAsync(ChannelGroup group, IChannel channel, CancellationToken ct = default)
        {
            return AddChannelAsync(group.Id, channel.Id, ct);
        }

        public Task<ChannelGroup> AddChannelAsync(Guid groupId, Guid channelId, CancellationToken ct = default)
        {
            return CreateClient().AddChannelAsync(groupId, channelId, ct);
        }

        public Task<ChannelGroup> RemoveChannelAsync(ChannelGroup group, IChannel channel, CancellationToken ct = default)
        {
            return RemoveChannelAsync(group.Id, channel.Id, ct);
        }

        public Task<ChannelGroup> RemoveChannelAsync(Guid groupId, Guid channelId, CancellationToken ct = default)
        {
            return CreateClient().RemoveChannelAsync(groupId, channelId, ct);
        }

        public Task<IEnumerable<AddinApplication>> GetApplicationsAsync(Guid groupId, CancellationToken ct = default)
        {
            return CreateClient().GetApplicationsAsync(groupId, ct);
        }
        #endregion
    }
}
