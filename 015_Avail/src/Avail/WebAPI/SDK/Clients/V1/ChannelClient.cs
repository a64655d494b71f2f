using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients.V1
{
    public class ChannelClient : AvailClient
    {
        /// <summary>
        /// Each client creates its own HttpClient, so every ChannelClient instance holds separate
        /// connections.
        /// </summary>
        public ChannelClient(RequestContext context) : base(new HttpClient(), context)
        {
        }

        /// <summary>
        /// Gets a Channel by Id.
        /// </summary>
        /// <param name="id">Guid of the Channel to get.</param>
        /// <param name="ct">Used to cancel the operation.</param>
        /// <returns><see cref="IChannel" />.</returns>
        public async Task<IChannel> GetAsync(Guid id, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetChannelPath(id.ToString());

            var req = new V1HttpRequest { Uri = path };

            // The concrete Channel is deserialized and returned as IChannel. ConfigureAwait(false)
            // avoids resuming on a captured synchronization context, which can deadlock callers
            // that block on the task.
            return await GetAsync<Channel>(req, ct).ConfigureAwait(false);
        }

        public async Task<IChannel> GetAsync(string id,
            CancellationToken ct = default,
            params string[] expand)
        {
            var path = ChannelPaths.GetChannelPath(id);
            var req = new V1HttpRequest { Uri = path };

            // Each expand value is added under the same "expand" key, so the query holds one entry
            // per value. An empty array adds none, and a null array throws NullReferenceException.
            foreach (var item in expand)
                req.QueryParameters.Add("expand", item);

            return await GetAsync<Channel>(req, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a list of Channels.
        /// </summary>
        /// <param name="status"><see cref="ChannelStatusEnum" />.</param>
        /// <param name="permission"><see cref="ChannelPermissionEnum" />.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="IList{T}" /> of <see cref="IChannel" />.</returns>
        public Task<List<Channel>> GetAllAsync(ChannelStatusEnum status,
            ChannelPermissionEnum permission,
            CancellationToken ct = default,
            params string[] expand)
        {
            var path = ChannelPaths.GetAllPath();
            var req = new V1HttpRequest { Uri = path };

            // Enum values go as their member names (ToString), so renaming a member changes what
            // the server receives.
            req.QueryParameters.Add("status", status.ToString());
            req.QueryParameters.Add("permission", permission.ToString());

            // Same repeated-key rule as GetAsync(string, ...). A null expand array throws.
            foreach (var item in expand)
                req.QueryParameters.Add("expand", item);

            // The task is returned without await, so exceptions from the base call reach the
            // caller through the returned task, with no extra state machine.
            return this.GetAsync<List<Channel>>(req, ct);
        }

        /// <summary>
        /// Creates a <see cref="IChannel" />.
        /// </summary>
        /// <param name="channel"><see cref="IChannel" />.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="Task" />.</returns>
        public Task CreateAsync(IChannel channel, CancellationToken ct = default)
        {
            var path = ChannelPaths.CreateChannelPath();

            V1HttpRequest req = new V1HttpRequest { Uri = path, Payload = channel };

            return PostAsync(req, ct);
        }

        /// <summary>
        /// Updates a Channel.
        /// </summary>
        /// <param name="channel"><see cref="IChannel" />.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="Task" />.</returns>
        public async Task<IChannel> UpdateChannelAsync(IChannel channel, CancellationToken ct = default)
        {
            // The route is built from channel.Id, so the payload and route must describe the same
            // channel. A null channel throws NullReferenceException.
            var path = ChannelPaths.UpdateChannelPath(channel.Id.ToString());

            var req = new V1HttpRequest { Uri = path, Payload = channel };

            // The server's updated Channel is returned, not the instance that was passed in.
            return await PutAsync<Channel>(req, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a Channel.
        /// </summary>
        /// <param name="channel"><see cref="IChannel" />.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="Task" />.</returns>
        public Task DeleteAsync(IChannel channel, CancellationToken ct = default)
        {
            var path = ChannelPaths.DeleteChannelPath(channel.Id.ToString());

            V1HttpRequest req = new V1HttpRequest { Uri = path };

            return DeleteAsync(req, ct);
        }

        /// <summary>
        /// Gets all the restricted Parameters for a Channel of the user.
        /// </summary>
        /// <param name="channel">Channel identfier.</param>
        /// <param name="restricted">Filter for restricted or unrestricted.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="IList{T}" /> of <see cref="IParameter" />.</returns>
        public Task<List<ChannelParameter>> GetParametersAsync(string channel, bool restricted = false, CancellationToken ct = default)
        {
            // The restricted flag is part of the path, not the body. The default of false asks for
            // unrestricted parameters.
            var path = ChannelPaths.GetParametersRestrictedPath(channel, restricted);

            V1HttpRequest req = new V1HttpRequest { Uri = path };

            return GetAsync<List<ChannelParameter>>(req, ct);
        }

        /// <summary>
        /// Gets all the restricted Parameters for a Channel of the user.
        /// </summary>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task<List<ChannelParameter>> GetParametersAsync(IChannel channel, bool restricted = false, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetParametersRestrictedPath(channel.Id.ToString(), restricted);

            V1HttpRequest req = new V1HttpRequest { Uri = path };

            return GetAsync<List<ChannelParameter>>(req, ct);
        }

        /// <summary>
        /// Gets all the parameters for a content in a channel
        /// </summary>
        /// <param name="channel">The channel</param>
        /// <param name="contentId">The content to pull the list of params for</param>
        /// <returns>List of existing parameters for a content</returns>
        public Task<List<Parameter>> GetParametersAsync(IChannel channel, Guid contentId, CancellationToken ct = default)
        {
            // restricted:false asks for the content's unrestricted parameters.
            var path = ChannelPaths.GetContentParametersPath(channel.Id.ToString(), contentId.ToString(), restricted:false);

            var req = new V1HttpRequest { Uri = path };

            return GetAsync<List<Parameter>>(req, ct);
        }

        /// <summary>
        /// Gets the bucket name and folder path of the cloud storage that stores the thumbnails for a channel.
        /// </summary>
        public Task<Tuple<string, string>> GetThumbnailCloudInfoAsync(Guid accountId, Guid channelId, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetThumbnailCloudInfo(accountId, channelId);
            var req = new V1HttpRequest { Uri = path };

            // Item1 and Item2 hold the bucket name and the folder path, in that order, as the
            // summary describes.
            return GetAsync<Tuple<string, string>>(req, ct);
        }

        /// <summary>
        /// Creates a snapshot of an existing channel.
        /// </summary>
        /// <param name="channel">Snapshot to create new Channel from.</param>
        /// <returns><see cref="IChannel" />.</returns>
        public async Task<IChannel> CreatePublishedChannelAsync(IChannel channel, CancellationToken ct = default)
        {
            // The route is keyed by SourceChannelId, not Id: the snapshot is published from its
            // source channel. The full channel is still sent as the body.
            var path = ChannelPaths.CreatePublishedChannelPath(channel.SourceChannelId.ToString());

            var req = new V1HttpRequest { Uri = path, Payload = channel };

            return await PostAsync<Channel>(req, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets change log related to the channel.
        /// </summary>
        /// <param name="channel">channel to query against.</param>
        /// <param name="skip">items to skip</param>
        /// <param name="count">number of items to get.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task<ChannelChangeItems> GetChannelChangeLogAsync(IChannel channel, int skip = 0, int count = 200, CancellationToken ct = default)
        {
            // skip and count go straight into the path. With the defaults, the first 200 entries
            // come back, and the next page is skip = 200.
            var path = ChannelPaths.GetChannelChangeLogPath(channel.Id.ToString(), skip, count);
            var req = new V1HttpRequest { Uri = path };

            return GetAsync<ChannelChangeItems>(req, ct);
        }

        /// <summary>
        /// Gets change log related to the channel.
        /// </summary>
        /// <param name="id"> Channel Id.</param>
        /// <param name="skip">items to skip</param>
        /// <param name="count">number of items to get.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task<ChannelChangeItems> GetChannelChangeLogAsync(string id, int skip = 0, int count = 200, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetChannelChangeLogPath(id, skip, count);
            var req = new V1HttpRequest { Uri = path };

            return GetAsync<ChannelChangeItems>(req, ct);
        }

        /// <summary>
        /// Delete all the virtualized Thumbnail files for given <see cref="IChannel" />
        /// </summary>
        /// <param name="channel">channel to query against.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task DeleteVirtualizedThumbnailsAsync(IChannel channel, CancellationToken ct = default)
        {
            var path = ChannelPaths.DeleteVirtualizedThumbnailsPath(channel.Id.ToString());
            var req = new V1HttpRequest { Uri = path };

            return DeleteAsync(req, ct);
        }

        public async Task<IAdvancedContentSearchResult> GetContentResultScrollAsync(IChannel channel,
            string query = null,
            int page = 0,
            int count = 200,
            string pagingState = null,
            CancellationToken ct = default)
        {
            // The path gets the channel id, query, page, count and paging state. The paging state from an
            // earlier result continues the scroll, and null starts it from the beginning.
            var path = ChannelPaths.GetContentResultScrollPath(channel.Id.ToString(), query, page, count, pagingState);

            var req = new V1HttpRequest { Uri = path };

            // A search is sent as a POST even without a body.
            var result = await PostAsync<ContentSearchResultDTO>(req, ct).ConfigureAwait(false);

            // The DTO is rewrapped so callers get interface types. Cast<IContent>() and
            // Cast<IParameter>() throw InvalidCastException if an element does not implement the
            // interface. A null Results or Tags list throws here rather than giving an empty
            // result. PagingState is carried over so the next call can continue the scroll.
            return new AdvancedContentSearchResult(new ContentSearchResult(result.Page, result.PageSize, result.ResultSize, result.Results.Cast<IContent>().ToList(), result.PagingState),result.Tags.Cast<IParameter>().ToList());
        }

        /// <summary>
        /// Get the result of a content search.
        /// </summary>
        /// <param name="channel">The Channel to search.</param>
        /// <param name="query">Optional full text search.</param>
        /// <param name="page">Offset for paged result sets.</param>
        /// <param name="count">How many to return per page.</param>
        /// <param name="ct">Used to cancel the operation.</param>
        /// <returns>Result of search.</returns>
        public async Task<IAdvancedContentSearchResult> GetContentResultTagTextSearchAsync(IChannel channel,IParameter[] parameters,
            string query = null,
            int page = 0,
            int count = 200,
            CancellationToken ct = default)
        {
            var path = ChannelPaths.GetContentResultTagTextSearchPath(channel.Id.ToString(), page, count, query);

            // The parameters array is the POST body. GetContentResultAsync passes an empty array
            // so the search is by text only.
            var req = new V1HttpRequest { Uri = path, Payload = parameters };

            var result = await PostAsync<ContentSearchResultDTO>(req, ct).ConfigureAwait(false);

            // Unlike the scroll variant, this result is built without a paging state, so paging
            // here relies on page and count alone. A null Results or Tags list from the server
            // throws here.
            return new AdvancedContentSearchResult(new ContentSearchResult(result.Page, result.PageSize, result.ResultSize, result.Results.Cast<IContent>().ToList()), result.Tags.Cast<IParameter>().ToList());
        }

        /// <summary>
        /// Get the result of a content search.
        /// </summary>
        /// <param name="channel">The Channel to search.</param>
        /// <param name="query">Optional full text search.</param>
        /// <param name="page">Offset for paged result sets.</param>
        /// <param name="count">How many to return per page.</param>
        /// <param name="ct">Used to cancel the operation.</param>
        /// <returns>Result of search.</returns>
        public Task<IAdvancedContentSearchResult> GetContentResultAsync(IChannel channel,
            string query = null,
            int page = 0,
            int count = 200,
            string pagingState=null,
            CancellationToken ct = default) =>  GetContentResultTagTextSearchAsync(channel, new IParameter[0], query, page, count, ct);

        /// <summary>
        /// Gets channel results.
        /// </summary>
        /// <param name="page">Page to retrieve.</param>
        /// <param name="count">Items per page.</param>
        /// <param name="ct">Used to cancel the operation.</param>
        /// <returns>Channel search result.</returns>
        public async Task<IChannelSearchResult> GetGlobalChannelsResultAsync(
            int page = 0,
            int count = 200,
            string pagingState=null,
            CancellationToken ct = default)
        {
            var path = ChannelPaths.GetGlobalChannelResultPath(page, count,pagingState);

            var req = new V1HttpRequest { Uri = path };

            // Global channels are read with GET, while the content searches above use POST.
            var result = await GetAsync<ChannelSearchResultDTO>(req, ct).ConfigureAwait(false);

            // PagingState is kept so the next call can continue where this page ended.
            return new ChannelSearchResult(result.Page, result.PageSize, result.ResultSize, result.Results.Cast<IChannel>().ToList(), result.PagingState);
        }

        /// <summary>
        /// Removes content from a channel.
        /// </summary>
        /// <param name="channel">Channel to remove content from.</param>
        /// <param name="content">Content to remove from the channel.</param>
        /// <param name="ct">Used to cancel the operation.</param>
        /// <returns><see cref="Task" />.</returns>
        public Task RemoveContentAsync(IChannel channel, IList<IContent> content, CancellationToken ct = default)
        {
            var path = ChannelPaths.RemoveContentPath(channel.Id);

            // The payload is a lazy projection to each item's Avaid, so the list is read only when
            // the payload is enumerated. Changes made to the list before then are sent. A null
            // list throws ArgumentNullException here, and a null element throws once the payload
            // is enumerated.
            var req = new V1HttpRequest { Uri = path, Payload = content.Select(c => c.Avaid) };

            // The ids go in the body of a DELETE request, so the base DeleteAsync must send a
            // payload for the removal to name any content.
            return DeleteAsync(req, ct);
        }

        /// <summary>
        /// Gets the users a channel is shared with.
        /// </summary>
        /// <param name="channelId">Channel id</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns>IList of SharedUser.</returns>
        public Task<List<SharedUser>> GetSharedUsersAsync(Guid channelId, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetSharedUsersPath(channelId.ToString());

            var req = new V1HttpRequest { Uri = path };

            return GetAsync<List<SharedUser>>(req, ct);
        }

        /// <summary>
        /// Updates a SharedUser to a specific Channel.
        /// </summary>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task<List<SharedUser>> ShareChannelAsync(IChannel channel, IList<ISharedUser> users, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetSharedUsersPath(channel.Id.ToString());

            // The users list is the whole body. The server's list of shared users after the change
            // is returned.
            var req = new V1HttpRequest { Uri = path, Payload = users };

            return PostAsync<List<SharedUser>>(req, ct);
        }

        /// <summary>
        /// Sets the subscribed status for the requesting user.
        /// Requesting user must have read permission to the specified channel.
        /// </summary>
        /// <param name="channel">The target channel.</param>
        /// <param name="isSubscribed">true to mark the channel as subscribed, false to mark the channel as unsubscribed.</param>
        /// <returns>Channel updated with new enabled.</returns>
        public async Task<IChannel> SetIsSubscribedAsync(IChannel channel, bool isSubscribed, CancellationToken ct = default)
        {
            // The subscribe state is part of the path, so the request has no body. The updated
            // Channel is returned.
            var path = ChannelPaths.SetChannelIsSubscribedPath(channel.Id.ToString(), isSubscribed);

            var req = new V1HttpRequest { Uri = path };

            return await PostAsync<Channel>(req, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Subscribes the requesting user to all channels contained in the specified channel group.
        /// </summary>
        /// <param name="channelGroupId">ID of the target channel group</param>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task SubscribeChannelsByChannelGroupAsync(Guid channelGroupId, CancellationToken ct = default)
        {
            // One call covers every channel in the group. Nothing comes back on success.
            var path = ChannelPaths.SubscribeChannelGroupPath(channelGroupId);

            var req = new V1HttpRequest { Uri = path };

            return PostAsync(req, ct);
        }

        /// <summary>
        /// Copies content from one channel to another
        /// </summary>
        /// <param name="source">Channel to copy content from.</param>
        /// <param name="destination">Channel to copy content to.</param>
        /// <param name="content">Content to copy to the channel.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="Task" />.</returns>
        public Task CopyContentAsync(IChannel source, IChannel destination, IList<IContent> content, CancellationToken ct = default)
        {
            var path = ChannelPaths.CopyContentPath(source.Id, destination.Id);

            // Only the Avaid of each item is sent, not the whole content object. The projection is
            // lazy, as in RemoveContentAsync, and a null list throws ArgumentNullException right
            // away.
            var req = new V1HttpRequest { Uri = path, Payload = content.Select(c => c.Avaid) };

            return PostAsync(req, ct);
        }

        /// <summary>
        /// Gets flag configurations given a channel.
        /// </summary>
        /// <param name="channel">Channel to retrieve flagConfigurations from.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="Task" />.</returns>
        public Task<List<FlagConfiguration>> GetFlagConfigurationsAsync(IChannel channel, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetChannelFlagConfigurationsPath(channel.Id);

            var req = new V1HttpRequest { Uri = path };

            return GetAsync<List<FlagConfiguration>>(req, ct);
        }

        /// <summary>
        /// Gets flag configurations given a channel.
        /// </summary>
        /// <param name="id">Channel id to retrieve flagConfigurations from.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="Task" />.</returns>
        public Task<List<FlagConfiguration>> GetFlagConfigurationsAsync(string id, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetChannelFlagConfigurationsPath(id);
            var req = new V1HttpRequest { Uri = path };

            return GetAsync<List<FlagConfiguration>>(req, ct);
        }

        /// <summary>
        /// Unlocks a <see cref="IChannel"/> from Flag.
        /// </summary>
        /// <param name="channel">Channel to unlock.</param>
        /// <param name="ct">Used to cancel the operation.></param>
        /// <returns><see cref="string" />.</returns>
        public Task<string> UnlockChannelAsync(IChannel channel, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetUnlockChannelPath(channel.Id);
            var req = new V1HttpRequest { Uri = path };

            // The server's reply comes back as a plain string.
            return PostAsync<string>(req, ct);
        }

        public async Task<IConnectorService> GetConnectorAsync(Guid connectorId, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetConnectorPath(connectorId);
            var req = new V1HttpRequest { Uri = path };

            // The concrete ConnectorService is deserialized and exposed through IConnectorService.
            return await GetAsync<ConnectorService>(req, ct).ConfigureAwait(false);
        }

        public Task PublishChannelChangeAsync(Guid channelId, ChangeItem change, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetChannelPublishChangePath(channelId.ToString());
            // The change item is the body, and the channel comes from the path, so the two must
            // refer to the same channel.
            var req = new V1HttpRequest { Uri = path, Payload = change };

            return PostAsync(req, ct);
        }

        public ClaimsIdentity GetClaims(IChannel channel)
        {
            var path = ChannelPaths.GetChannelClaimsPath(channel.Id.ToString());
            var req = new V1HttpRequest { Uri = path };

            // This is a blocking call on the base client's synchronous Get. GetClaimsAsync sends
            // the same request without blocking the thread.
            return Get<ClaimsIdentity>(req);
        }

        /// <summary>
        /// Get claims forToken
        /// </summary>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task<ClaimsIdentity> GetClaimsAsync(IChannel channel, CancellationToken ct = default)
        {
            var path = ChannelPaths.GetChannelClaimsPath(channel.Id.ToString());
            var req = new V1HttpRequest { Uri = path };

            return GetAsync<ClaimsIdentity>(req, ct);
        }

        public Task UpdateChannelPreviewImageAsync(Guid channelId, string imagePath, CancellationToken ct = default)
        {
            var path = ChannelPaths.UpdateChannelPreviewPath(channelId.ToString());
            // The image path string is the whole body. The channel is named only by the path.
            var req = new V1HttpRequest { Uri = path, Payload = imagePath };

            return PostAsync(req, ct);
        }

        /// <summary>
        /// Gets the download URI for a given <see cref="IChannel"/> and <see cref="IContent"/>
        /// </summary>
        /// <param name="ct">Used to cancel the operation.></param>
        public Task<string> GetDownloadUriAsync(IChannel channel, IContent content, CancellationToken ct = default)
        {
            // The channel goes as its Guid and the content as its Id string. The reply is the URI
            // as a string.
            var path = ChannelPaths.GetDownloadUriPath(channel.Id, content.Id.ToString());
            var req = new V1HttpRequest { Uri = path };

            return GetAsync<string>(req, ct);
        }

        /// <summary>
        /// Deletes parameter from all content in a <see cref="IChannel"/>
        /// </summary>
        public Task DeleteParameterForAllContentInChannelAsync(IChannel channel,IParameter parameter, CancellationToken ct = default)
        {
            var path = ChannelPaths.DeleteParameterForAllContentInChannelPath(channel.Id.ToString());
            // The parameter goes in the body of a DELETE request. It is removed from every content
            // item in the channel in one call.
            var req = new V1HttpRequest { Uri = path, Payload = parameter };

            return DeleteAsync(req, ct);
        }
    }
}
