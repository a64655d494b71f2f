using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Interfaces.Factories;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Channels;
using AVAIL.Infrastructure.Models.Requests;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Channel operations over the web API. Every call builds a fresh AvailClient from the current
    /// local credentials, so a new sign-in applies to the next call. Channels and content handed
    /// out carry the thumbnail chains this service builds.
    /// </summary>
    public partial class ChannelService : AServiceBase, IChannelService
    {
        #region fields
        /// <summary>
        /// Channel id -> whether a publish of that channel is running.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> _publishingChannels = new ConcurrentDictionary<Guid, bool>();
        #endregion

        #region constructors
        public ChannelService(ILoginService loginService) : base(loginService)
        {
            ChannelFactory = new HydrogenChannelFactory(this);
        }
        #endregion

        #region properties
        public IChannelFactory ChannelFactory { get; }
        #endregion

        #region methods
        /// <summary>
        /// The service keeps no task factory of its own; its calls run on the clients' tasks.
        /// </summary>
        public void ResetTaskFactory()
        {
        }

        /// <summary>
        /// Sends the content to the server with the channel among the channels each item is added
        /// to. False when the server refuses the request.
        /// </summary>
        public Task<bool> AddContentAsync(IIndexChannel channel, IIndexContent[] content, CancellationToken ct = default)
        {
            var requests = new List<CreateOrUpdateContentRequest>();
            for (int i = 0; i < content.Length; i++)
            {
                var request = new CreateOrUpdateContentRequest(content[i], i);
                if (!request.ChannelsToAdd.Any(x => x.Id == channel.Id))
                {
                    request.ChannelsToAdd.Add(channel);
                }
                requests.Add(request);
            }

            return SucceedsAsync(() => Clients().Content.BulkCreateAsync(requests, true, ct));
        }

        /// <summary>
        /// False when the server refuses the channel (e.g. its name is taken).
        /// </summary>
        public Task<bool> CreateChannelAsync(IChannel channel, CancellationToken ct = default)
        {
            return SucceedsAsync(() => Clients().Channels.CreateAsync(channel, ct));
        }

        /// <summary>
        /// Posts a copy of the publish channel as the published form of the local channel; when the
        /// local channel was published before, the copy keeps that cloud channel's id.
        /// </summary>
        public async Task<IChannel> CreatePublishedChannelAsync(IChannel localChannel, IChannel publishChannel, CancellationToken ct = default)
        {
            var channel = new Channel(publishChannel)
            {
                Type = publishChannel.Type,
                Id = localChannel.CloudChannelId,
                SourceChannelId = localChannel.Id
            };

            return WithThumbnails(await Clients().Channels.CreatePublishedChannelAsync(channel, ct).ConfigureAwait(false));
        }

        public Task<ChannelChangeItems> GetChannelChangeLogAsync(IChannel channel, int skip, int count, CancellationToken ct = default)
        {
            return Clients().Channels.GetChannelChangeLogAsync(channel, skip, count, ct);
        }

        public Task<Tuple<string, string>> GetThumbnailCloudInfoAsync(Guid accountId, Guid channelId, CancellationToken ct = default)
        {
            return Clients().Channels.GetThumbnailCloudInfoAsync(accountId, channelId, ct);
        }

        public Task PublishChannelChangeAsync(Guid channelId, ChangeItem change, CancellationToken ct = default)
        {
            return Clients().Channels.PublishChannelChangeAsync(channelId, change, ct);
        }

        public Task DeleteVirtualizedThumbnailsAsync(IChannel channel, CancellationToken ct = default)
        {
            return Clients().Channels.DeleteVirtualizedThumbnailsAsync(channel, ct);
        }

        /// <summary>
        /// The request names no criteria, so every channel of the caller comes back.
        /// </summary>
        public Task<IEnumerable<IChannel>> GetChannels(ChannelsRequest request, CancellationToken ct = default)
        {
            return GetAllAsync(ChannelStatusEnum.Any, ChannelPermissionEnum.Any, ct);
        }

        public Task<IEnumerable<IChannel>> GetAllAsync(CancellationToken ct = default)
        {
            return GetAllAsync(ChannelStatusEnum.Any, ChannelPermissionEnum.Any, ct);
        }

        public Task<IEnumerable<IChannel>> GetAllSubscribedAsync(CancellationToken ct = default)
        {
            return GetAllAsync(ChannelStatusEnum.Subscribed, ChannelPermissionEnum.Any, ct);
        }

        public Task<IEnumerable<IChannel>> GetAllWriteAsync(CancellationToken ct = default)
        {
            return GetAllAsync(ChannelStatusEnum.Any, ChannelPermissionEnum.Write, ct);
        }

        private async Task<IEnumerable<IChannel>> GetAllAsync(ChannelStatusEnum status, ChannelPermissionEnum permission, CancellationToken ct)
        {
            var channels = await Clients().Channels.GetAllAsync(status, permission, ct).ConfigureAwait(false);
            return channels.Select(WithThumbnails).ToList();
        }

        public async Task<IChannelSearchResult> GetGlobalChannelsResultAsync(int page, int count, string pagingState, CancellationToken ct = default)
        {
            var result = await Clients().Channels.GetGlobalChannelsResultAsync(page, count, pagingState, ct).ConfigureAwait(false);
            foreach (var channel in result.Results)
            {
                WithThumbnails(channel);
            }
            return result;
        }

        /// <summary>
        /// Goes through the general search endpoint; the request carries its own channel filters.
        /// </summary>
        public async Task<IAdvancedContentSearchResult> SearchAsync(SearchRequest searchRequest, CancellationToken ct = default, params string[] claims)
        {
            var result = await Clients().Channels.SearchAsync(searchRequest, ct).ConfigureAwait(false);
            return WithThumbnails(result, claims);
        }

        /// <summary>
        /// Goes through the channel's own search, which pages with the request's page, size and
        /// scroll id (the paging state of the previous page) and answers the channel's tags.
        /// </summary>
        public async Task<IAdvancedContentSearchResult> SearchAsync(IChannel channel, SearchRequest searchRequest, CancellationToken ct = default, params string[] claims)
        {
            var result = await Clients().Channels.V1Channel.GetContentResultScrollAsync(channel, searchRequest.Query, searchRequest.From, searchRequest.Size, searchRequest.ScrollId, ct).ConfigureAwait(false);
            return WithThumbnails(result, claims);
        }

        /// <summary>
        /// Searches every channel; the result lists the channels the hits lie in (when the request
        /// asks for the channels aggregation).
        /// </summary>
        public async Task<ICrossChannelSearchResult> GetCrossChannelSearchResultAsync(SearchRequest searchRequest, CancellationToken ct = default, params string[] claims)
        {
            var dto = await Clients().Content.SearchAsync(searchRequest, ct).ConfigureAwait(false);

            var results = new ContentSearchResult(dto.Page, dto.PageSize, dto.ResultSize, dto.Results.Cast<IContent>().ToList(), dto.PagingState);
            WithThumbnails(results, claims);

            return new CrossChannelSearchResult(results, dto.Channels.Select(WithThumbnails).ToList());
        }

        public Task RemoveContentFromChannelAsync(IChannel channel, IContent[] content, CancellationToken ct = default)
        {
            return Clients().Channels.RemoveContentAsync(channel, content, ct);
        }

        public Task<bool> DeleteChannelAsync(IChannel channel, CancellationToken ct = default)
        {
            return SucceedsAsync(() => Clients().Channels.DeleteAsync(channel, ct));
        }

        /// <summary>
        /// Writes the new name, description and download location into the channel and saves it.
        /// False when the server refuses the update.
        /// </summary>
        public Task<bool> UpdateAsync(IChannel channel, string channelName, string channelDescription, string channelDownloadLocation, CancellationToken ct = default)
        {
            channel.Name = channelName;
            channel.Description = channelDescription;
            channel.DownloadLocation = channelDownloadLocation;

            return SucceedsAsync(() => Clients().Channels.UpdateChannelAsync(channel, ct));
        }

        public Task SubscribeChannelGroupAsync(Guid channelGroupId, CancellationToken ct = default)
        {
            return Clients().Channels.SubscribeChannelsByChannelGroupAsync(channelGroupId, ct);
        }

        /// <summary>
        /// The count the server holds for the channel now.
        /// </summary>
        public async Task<int> GetContentCount(IChannel channel, CancellationToken ct = default)
        {
            var current = await Clients().Channels.GetAsync(channel.Id, ct).ConfigureAwait(false);
            return current.ContentCount;
        }

        public async Task<List<ISharedUser>> GetSharedUsersAsync(IChannel channel, CancellationToken ct = default)
        {
            var users = await Clients().Channels.GetSharedUsersAsync(channel.Id, ct).ConfigureAwait(false);
            return users.Cast<ISharedUser>().ToList();
        }

        /// <summary>
        /// Answers the channel's shared users after the change.
        /// </summary>
        public async Task<List<ISharedUser>> ShareChannelAsync(IChannel channel, List<ISharedUser> user, CancellationToken ct = default)
        {
            var users = await Clients().Channels.ShareChannelAsync(channel, user, ct).ConfigureAwait(false);
            return users.Cast<ISharedUser>().ToList();
        }

        /// <summary>
        /// Takes the server's subscribed state into the channel; true when it is now the one asked
        /// for.
        /// </summary>
        public async Task<bool> SetChannelIsSubscribedAsync(IChannel channel, bool isSubscribed, CancellationToken ct = default)
        {
            var updated = await Clients().Channels.SetIsSubscribedAsync(channel, isSubscribed, ct).ConfigureAwait(false);
            channel.IsSubscribed = updated.IsSubscribed;
            return updated.IsSubscribed == isSubscribed;
        }

        public async Task<IChannel> SetIsSubscribedGetChannelAsync(IChannel channel, bool isSubscribed, CancellationToken ct = default)
        {
            return WithThumbnails(await Clients().Channels.SetIsSubscribedAsync(channel, isSubscribed, ct).ConfigureAwait(false));
        }

        public Task CopyContentAsync(IChannel source, IChannel destination, IList<IContent> content, CancellationToken ct = default)
        {
            return Clients().Channels.CopyContentAsync(source, destination, content, ct);
        }

        public async Task<List<IFlagConfiguration>> GetFlagConfigurationsAsync(IChannel channel, CancellationToken ct = default)
        {
            var flags = await Clients().Channels.GetFlagConfigurationsAsync(channel, ct).ConfigureAwait(false);
            return flags.Cast<IFlagConfiguration>().ToList();
        }

        public Task<string> UnlockChannelAsync(IChannel channel, CancellationToken ct = default)
        {
            return Clients().Channels.UnlockChannelAsync(channel, ct);
        }

        public Task<IConnectorService> GetConnectorAsync(IChannel channel, CancellationToken ct = default)
        {
            return Clients().Channels.GetConnectorAsync(channel.ConnectorId, ct);
        }

        /// <summary>
        /// Runs the connector's sign-in in the browser.
        /// </summary>
        public Task<bool> AuthorizeConnectorAsync(IChannel channel, CancellationToken ct = default)
        {
            return Clients().Connectors.AuthorizeConnectorAsync(channel.ConnectorId, ct);
        }

        public Task<bool> AuthorizeConnectorWithCredentialsAsync(IChannel channel, string username, string password, CancellationToken ct = default)
        {
            return Clients().Connectors.AuthorizeConnectorWithCredentialsAsync(channel.ConnectorId, username, password, ct);
        }

        public async Task<IChannel> GetChannelAsync(Guid channelId, CancellationToken ct = default)
        {
            return WithThumbnails(await Clients().Channels.GetAsync(channelId, ct).ConfigureAwait(false));
        }

        public async Task<ChannelModel> GetChannelAsync(ChannelRequest id, CancellationToken ct = default)
        {
            return new ChannelModel { Channel = await GetChannelAsync(id.Id, ct).ConfigureAwait(false) };
        }

        public void AddOrUpdateCurrentPublishChannel(Guid channelId, bool isPublishing)
        {
            _publishingChannels[channelId] = isPublishing;
        }

        public bool IsChannelPublishing(Guid channelId)
        {
            return _publishingChannels.TryGetValue(channelId, out var isPublishing) && isPublishing;
        }

        /// <summary>
        /// Gives the channel this service's thumbnail chain unless it has one.
        /// </summary>
        private IChannel WithThumbnails(IChannel channel)
        {
            if (channel != null && channel.ThumbnailProvider == null)
            {
                channel.ThumbnailProvider = BuildChannelThumbnailChain();
            }
            return channel;
        }

        /// <summary>
        /// Gives each content item this service's thumbnail chain unless it has one, and the
        /// signed-in user's claims of the claim groups asked for (e.g. "Content" gives the
        /// "Content.*" claims).
        /// </summary>
        private T WithThumbnails<T>(T result, string[] claims) where T : IContentSearchResult
        {
            var granted = ApplicationContext.LocalCredentials.ClaimsIdentity.Claims
                .Where(claim => claims.Any(group => claim.Type.StartsWith(group + ".", StringComparison.Ordinal)))
                .ToList();

            foreach (var content in result.Results)
            {
                if (content.ThumbnailProvider == null)
                {
                    content.ThumbnailProvider = BuildThumbnailChain();
                }
                foreach (var claim in granted)
                {
                    content.Claims.Add(claim);
                }
            }
            return result;
        }
        #endregion
    }
}
