/*
 * Wraps the V2 application endpoints. Each method builds a V2HttpRequest whose Uri comes from
 * ApplicationsPaths and, for writes, whose Payload is the given object. It then hands the request
 * to the inherited GetAsync, PutAsync, PostAsync or DeleteAsync with the caller's cancellation
 * token. Channel-group membership uses one per-group path for both adding and removing, and only
 * the HTTP verb tells the two apart.
 */
using Avail.WebAPI.SDK.Clients.Internal;
using Avail.WebAPI.SDK.Paths;
using AVAIL.Infrastructure;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class ApplicationsClient : AvailClient
    {
        /// <summary>
        /// Sets the V2 base address on its HttpClient, like the other V2 clients.
        /// </summary>
        public ApplicationsClient(RequestContext context) : base(new System.Net.Http.HttpClient { BaseAddress = Configuration.GetV2BaseAddress() }, context)
        {
        }

        #region Applications
        /// <summary>
        /// The list is deserialized as List&lt;AddinApplication&gt; and returned through the
        /// IEnumerable return type.
        /// </summary>
        public async Task<IEnumerable<AddinApplication>> GetAsync(CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = ApplicationsPaths.GetApplicationsPath()
            };

            return await this.GetAsync<List<AddinApplication>>(request, ct);
        }

        public async Task<AddinApplication> GetAsync(Guid appId, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = ApplicationsPaths.GetApplicationPath(appId)
            };

            return await this.GetAsync<AddinApplication>(request, ct);
        }
        #endregion

        #region Channel Groups
        public async Task<IEnumerable<ChannelGroup>> GetChannelGroupsAsync(Guid appId, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = ApplicationsPaths.GetApplicationChannelGroupsPath(appId)
            };
            return await this.GetAsync< List<ChannelGroup>>(request, ct);
        }

        /// <summary>
        /// appId alone chooses the path. The whole application object is sent as the PUT body, and
        /// its own id is not used to build the Uri.
        /// </summary>
        public async Task UpdateChannelGroupsAsync(Guid appId, AddinApplication application, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = ApplicationsPaths.GetApplicationChannelGroupsPath(appId),
                Payload = application
            };

            await PutAsync(request, ct);
        }

        /// <summary>
        /// No payload is set, so the channel-group Guid in the path is the only data the POST
        /// carries.
        /// </summary>
        public async Task AddChannelGroupAsync(Guid appId, Guid channelGroupId, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = ApplicationsPaths.GetApplicationChannelGroupPath(appId, channelGroupId)
            };

            await PostAsync(request, ct);
        }

        public async Task RemoveChannelGroupAsync(Guid appId, Guid channelGroupId, CancellationToken ct = default)
        {
            var request = new V2HttpRequest
            {
                Uri = ApplicationsPaths.GetApplicationChannelGroupPath(appId, channelGroupId)
            };

            await DeleteAsync(request, ct);
        }
        #endregion
    }
}
