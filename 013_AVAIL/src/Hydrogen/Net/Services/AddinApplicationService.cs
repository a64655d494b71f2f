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
    /// Add-in applications and their channel groups over the web API. Every call builds a fresh
    /// AvailClient from the current local credentials.
    /// </summary>
    public class AddinApplicationService : AServiceBase, IAddinApplicationService
    {
        #region constructors
        public AddinApplicationService(ILoginService loginService) : base(loginService)
        {
        }
        #endregion

        #region methods
        private ApplicationsClient CreateClient()
        {
            return Clients().Applications;
        }

        public Task<AddinApplication> GetAsync(Guid addinId, CancellationToken ct = default)
        {
            return CreateClient().GetAsync(addinId, ct);
        }

        public Task<IEnumerable<AddinApplication>> GetAsync(CancellationToken ct = default)
        {
            return CreateClient().GetAsync(ct);
        }

        public Task<IEnumerable<ChannelGroup>> GetChannelGroupsAsync(Guid addinId, CancellationToken ct = default)
        {
            return CreateClient().GetChannelGroupsAsync(addinId, ct);
        }

        public Task<bool> UpdateChannelGroupsAsync(Guid addinId, AddinApplication application, CancellationToken ct = default)
        {
            return SucceedsAsync(() => CreateClient().UpdateChannelGroupsAsync(addinId, application, ct));
        }

        public Task<bool> AddChannelGroupAsync(Guid addinId, Guid channelGroupId, CancellationToken ct = default)
        {
            return SucceedsAsync(() => CreateClient().AddChannelGroupAsync(addinId, channelGroupId, ct));
        }

        public Task<bool> RemoveChannelGroupAsync(Guid addinId, Guid channelGroupId, CancellationToken ct = default)
        {
            return SucceedsAsync(() => CreateClient().RemoveChannelGroupAsync(addinId, channelGroupId, ct));
        }
        #endregion
    }
}
