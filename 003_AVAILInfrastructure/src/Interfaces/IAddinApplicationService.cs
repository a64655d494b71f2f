/*
 * Async access to add-in applications: fetch one by id or fetch all of them. It also reads,
 * replaces, adds or removes the channel groups tied to an add-in. Every call takes an optional
 * cancellation token, and the update, add and remove calls return a bool result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IAddinApplicationService
    {
        Task<AddinApplication> GetAsync(Guid addinId, CancellationToken ct = default);

        Task<IEnumerable<AddinApplication>> GetAsync(CancellationToken ct = default);
        
        Task<IEnumerable<ChannelGroup>> GetChannelGroupsAsync(Guid addinId, CancellationToken ct = default);

        Task<bool> UpdateChannelGroupsAsync(Guid addinId, AddinApplication application, CancellationToken ct = default);

        Task<bool> AddChannelGroupAsync(Guid addinId, Guid channelGroupId, CancellationToken ct = default);

        Task<bool> RemoveChannelGroupAsync(Guid addinId, Guid channelGroupId,  CancellationToken ct = default);

    }
}
