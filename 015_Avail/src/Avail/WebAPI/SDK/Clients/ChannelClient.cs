/*
 * Exposes channel operations as one facade over two versioned clients. Every method passes its
 * arguments unchanged to a client built from the shared request context, and returns that client's
 * task or result without awaiting it. All calls go to the V1 client except SearchAsync, which goes
 * to the V2 client. Since nothing is awaited here, exceptions and cancellation come from the
 * versioned client's task. The class adds no state, retries or validation of its own.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class ChannelClient : AvailClient
    {
        /// <summary>
        /// This property is expression-bodied, so each access builds a new V1 client. Every
        /// forwarded call therefore gets its own instance, and the request context is the only
        /// thing those instances share.
        /// </summary>
        public V1.ChannelClient V1Channel => new V1.ChannelClient(_requestContext);
        /// <summary>
        /// This client is also rebuilt on every access, and SearchAsync is the only member here
        /// that uses it.
        /// </summary>
        public V2.ChannelClient V2Channel => new V2.ChannelClient(_requestContext);

        /// <summary>
        /// The HttpClient given to the base class has no base address, because the forwarded calls
        /// are carried out by the versioned clients instead.
        /// </summary>
        public ChannelClient(RequestContext context) : base(new HttpClient(), context) { }

        /// <summary>
        /// The two GetAsync overloads differ by id type: a Guid id takes no expansion list, while
        /// the string overload below also forwards expand. A default CancellationToken cannot be
        /// cancelled, so callers who omit it have no way to cancel the request.
        /// </summary>
        public Task<IChannel> GetAsync(Guid id, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetAsync(id, ct);
        }

        /// <summary>
        /// Because expand is a params array, callers may list expansions inline or pass none, in
        /// which case an empty array is forwarded.
        /// </summary>
        public Task<IChannel> GetAsync(string id, CancellationToken ct = new CancellationToken(), params string[] expand)
        {
            return V1Channel.GetAsync(id, ct, expand);
        }

        /// <summary>
        /// Status and permission are both required and forwarded as given. This method does no
        /// filtering of its own on the returned list.
        /// </summary>
        public Task<List<Channel>> GetAllAsync(ChannelStatusEnum status, ChannelPermissionEnum permission, CancellationToken ct = new CancellationToken(), params string[] expand)
        {
            return V1Channel.GetAllAsync(status, permission, ct, expand);
        }

        public Task CreateAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.CreateAsync(channel,ct);
        }

        public Task<IChannel> UpdateChannelAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.UpdateChannelAsync(channel, ct);
        }

        public Task DeleteAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.DeleteAsync(channel, ct);
        }

        /// <summary>
        /// Three overloads share this name. The string and IChannel overloads take a restricted
        /// flag that defaults to false and return ChannelParameter items. The
        /// IChannel-plus-content-id overload returns Parameter items instead.
        /// </summary>
        public Task<List<ChannelParameter>> GetParametersAsync(string channel, bool restricted = false, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetParametersAsync(channel, restricted, ct);
        }

        public Task<List<ChannelParameter>> GetParametersAsync(IChannel channel, bool restricted = false, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetParametersAsync(channel, restricted, ct);
        }

        public Task<List<Parameter>> GetParametersAsync(IChannel channel, Guid contentId, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetParametersAsync(channel, contentId, ct);
        }

        public Task<Tuple<string, string>> GetThumbnailCloudInfoAsync(Guid accountId, Guid channelId, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetThumbnailCloudInfoAsync(accountId, channelId, ct);
        }

        public Task<IChannel> CreatePublishedChannelAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.CreatePublishedChannelAsync(channel, ct);
        }

        /// <summary>
        /// A call with no paging arguments forwards skip 0 and count 200 to the V1 client, and the
        /// string overload below uses the same defaults.
        /// </summary>
        public Task<ChannelChangeItems> GetChannelChangeLogAsync(IChannel channel, int skip = 0, int count = 200, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetChannelChangeLogAsync(channel, skip, count, ct);
        }

        public Task<ChannelChangeItems> GetChannelChangeLogAsync(string id, int skip = 0, int count = 200, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetChannelChangeLogAsync(id, skip, count, ct);
        }

        public Task DeleteVirtualizedThumbnailsAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.DeleteVirtualizedThumbnailsAsync(channel, ct);
        }

        /// <summary>
        /// This is the one V2 route in the class. The search request is passed through untouched,
        /// and the result comes back typed as IAdvancedContentSearchResult.
        /// </summary>
        public Task<IAdvancedContentSearchResult> SearchAsync(SearchRequest searchRequest, CancellationToken ct = new CancellationToken())
        {
            return V2Channel.SearchAsync(searchRequest, ct);
        }

        /// <summary>
        /// Unless the caller supplies them, page 0, count 200 and a null pagingState are forwarded
        /// as they are.
        /// </summary>
        public Task<IChannelSearchResult> GetGlobalChannelsResultAsync(int page = 0, int count = 200, string pagingState = null, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetGlobalChannelsResultAsync(page, count, pagingState, ct);
        }

        public Task RemoveContentAsync(IChannel channel, IList<IContent> content, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.RemoveContentAsync(channel, content, ct);
        }

        public Task<List<SharedUser>> GetSharedUsersAsync(Guid channelId, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetSharedUsersAsync(channelId, ct);
        }

        public Task<List<SharedUser>> ShareChannelAsync(IChannel channel, IList<ISharedUser> users, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.ShareChannelAsync(channel, users, ct);
        }

        public Task<IChannel> SetIsSubscribedAsync(IChannel channel, bool isSubscribed, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.SetIsSubscribedAsync(channel, isSubscribed, ct);
        }

        public Task SubscribeChannelsByChannelGroupAsync(Guid channelGroupId, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.SubscribeChannelsByChannelGroupAsync(channelGroupId, ct);
        }

        public Task CopyContentAsync(IChannel source, IChannel destination, IList<IContent> content, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.CopyContentAsync(source, destination, content, ct);
        }

        public Task<List<FlagConfiguration>> GetFlagConfigurationsAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetFlagConfigurationsAsync(channel, ct);
        }

        public Task<List<FlagConfiguration>> GetFlagConfigurationsAsync(string id, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetFlagConfigurationsAsync(id, ct);
        }

        public Task<string> UnlockChannelAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.UnlockChannelAsync(channel, ct);
        }

        public Task<IConnectorService> GetConnectorAsync(Guid connectorId, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetConnectorAsync(connectorId, ct);
        }

        public Task PublishChannelChangeAsync(Guid channelId, ChangeItem change, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.PublishChannelChangeAsync(channelId, change, ct);
        }

        /// <summary>
        /// This is the synchronous counterpart of GetClaimsAsync: it returns the V1 client's
        /// ClaimsIdentity directly instead of a task.
        /// </summary>
        public ClaimsIdentity GetClaims(IChannel channel)
        {
            return V1Channel.GetClaims(channel);
        }

        public Task<ClaimsIdentity> GetClaimsAsync(IChannel channel, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetClaimsAsync(channel, ct);
        }

        public Task UpdateChannelPreviewImageAsync(Guid channelId, string imagePath, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.UpdateChannelPreviewImageAsync(channelId, imagePath, ct);
        }

        public Task<string> GetDownloadUriAsync(IChannel channel, IContent content, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.GetDownloadUriAsync(channel, content, ct);
        }

        public Task DeleteParameterForAllContentInChannelAsync(IChannel channel, IParameter parameter, CancellationToken ct = new CancellationToken())
        {
            return V1Channel.DeleteParameterForAllContentInChannelAsync(channel, parameter, ct);
        }
    }
}
