using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Avail.WebAPI.SDK.Exceptions;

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
            return new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity).Applications;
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

        public async Task<bool> UpdateChannelGroupsAsync(Guid addinId, AddinApplication application, CancellationToken ct = default)
        {
            try
            {
                await CreateClient().UpdateChannelGroupsAsync(addinId, application, ct).ConfigureAwait(false);
                return true;
            }
            catch (AvailWebException e)
            {
                LogAvailWebException(e);
                return false;
            }
        }

        public async Task<bool> AddChannelGroupAsync(Guid addinId, Guid channelGroupId, CancellationToken ct = default)
        {
            try
            {
                await CreateClient().AddChannelGroupAsync(addinId, channelGroupId, ct).ConfigureAwait(false);
                return true;
            }
            catch (AvailWebException e)
            {
                LogAvailWebException(e);
                return false;
            }
        }

        public async Task<bool> RemoveChannelGroupAsync(Guid addinId, Guid channelGroupId, CancellationToken ct = default)
        {
            try
            {
                await CreateClient().RemoveChannelGroupAsync(addinId, channelGroupId, ct).ConfigureAwait(false);
                return true;
            }
            catch (AvailWebException e)
            {
                LogAvailWebException(e);
                return false;
            }
        }
        #endregion
    }
}
