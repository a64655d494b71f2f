/*
 * Manages channel groups over the V2 API: listing, reading, creating, updating and deleting
 * groups, adding and removing member channels, and listing a group's applications. Each method
 * builds a V2HttpRequest whose Uri comes from ChannelGroupsPaths, with the group as Payload for
 * create and update. It then awaits the matching inherited HTTP verb helper with
 * ConfigureAwait(false), so the continuation does not resume on the caller's synchronization
 * context.
 */
using AVAIL.Infrastructure;
using Avail.WebAPI.SDK.Clients.Internal;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class ChannelGroupsClient : AvailClient
    {
        /// <summary>
        /// The HttpClient gets the V2 base address; the shared context keeps its own for the other
        /// clients built from it.
        /// </summary>
        public ChannelGroupsClient(RequestContext context) : base(new HttpClient { BaseAddress = Configuration.GetV2BaseAddress() }, context)
        {
        }

        /// <summary>
        /// The response is deserialized as List&lt;ChannelGroup&gt; and returned typed as
        /// IEnumerable&lt;ChannelGroup&gt;.
        /// </summary>
        public async Task<IEnumerable<ChannelGroup>> GetChannelGroupsAsync(CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupsPath()
            };

            return await GetAsync<List<ChannelGroup>>(request, ct).ConfigureAwait(false);
        }

        public async Task<ChannelGroup> GetChannelGroupAsync(Guid groupId, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupPath(groupId),
            };

            return await GetAsync<ChannelGroup>(request, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// The request is posted to the collection path rather than a per-group path. The method
        /// returns the ChannelGroup deserialized from the response, not the argument that was
        /// passed in.
        /// </summary>
        public async Task<ChannelGroup> CreateChannelGroupAsync(ChannelGroup channelGroup, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupsPath(),
                Payload = channelGroup
            };

            return await PostAsync<ChannelGroup>(request, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// The path is built from channelGroup.Id before anything is sent, so a null channelGroup
        /// throws NullReferenceException here.
        /// </summary>
        public async Task<ChannelGroup> UpdateChannelGroupAsync(ChannelGroup channelGroup, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupPath(channelGroup.Id),
                Payload = channelGroup
            };

            return await PutAsync<ChannelGroup>(request, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// This uses the non-generic DeleteAsync and returns no value, whereas RemoveChannelAsync
        /// below uses the generic form to return a ChannelGroup.
        /// </summary>
        public async Task DeleteChannelGroupAsync(Guid groupId, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupPath(groupId),
            };

            await DeleteAsync(request, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// AddChannelAsync and RemoveChannelAsync target the same group-channel path and differ
        /// only in verb, POST versus DELETE. Both send no payload and return the ChannelGroup
        /// deserialized from the response.
        /// </summary>
        public async Task<ChannelGroup> AddChannelAsync(Guid groupId, Guid channelId, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupChannelPath(groupId, channelId)
            };

            return await PostAsync<ChannelGroup>(request, ct).ConfigureAwait(false);
        }

        public async Task<ChannelGroup> RemoveChannelAsync(Guid groupId, Guid channelId, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupChannelPath(groupId, channelId)
            };

            return await DeleteAsync<ChannelGroup>(request, ct).ConfigureAwait(false);
        }

        public async Task<IEnumerable<AddinApplication>> GetApplicationsAsync(Guid groupId, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = ChannelGroupsPaths.GetChannelGroupApplicationsPath(groupId)
            };

            return await GetAsync<List<AddinApplication>>(request, ct).ConfigureAwait(false);
        }
    }
}
