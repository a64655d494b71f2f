namespace AVAIL.Infrastructure.Interfaces
{
    using AVAIL.Infrastructure.Interfaces.Factories;
    using AVAIL.Infrastructure.Interfaces.Strategies;
    using AVAIL.Infrastructure.Models;
    using AVAIL.Infrastructure.Models.Channels;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Service for interacting with AVAIL channels.
    /// </summary>
    public interface IChannelService : IService
    {
        /// <summary>
        /// Adds the content asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        Task<bool> AddContentAsync(IIndexChannel channel, IIndexContent[] content, CancellationToken ct = default);

        /// <summary>
        /// Creates a new AVAIL channel asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task<bool> CreateChannelAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Creates (or updates) a published channel in the cloud
        /// </summary>
        /// <param name="publishChannel">The source publish channel to copy data from</param>
        /// <returns></returns>
        Task<IChannel> CreatePublishedChannelAsync(IChannel localChannel, IChannel publishChannel, CancellationToken ct = default);

        /// <summary>
        /// Gets the change log for the channel
        /// </summary>
        /// <param name="skip">number of result to skip</param>
        /// <param name="count">number of results to return</param>
        /// <returns></returns>
        Task<ChannelChangeItems> GetChannelChangeLogAsync(IChannel channel, int skip, int count, CancellationToken ct = default);

        /// <summary>
        /// Gets the thumbnail cloud details of a channel for an account as a pair of strings,
        /// matching the ThumbnailCloudEndpoint and ThumbnailCloudProvider pair on IChannel.
        /// </summary>
        Task<Tuple<string, string>> GetThumbnailCloudInfoAsync(Guid accountId, Guid channelId, CancellationToken ct = default);

        /// <summary>
        /// Publishes a channel change to the change log.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="change"></param>
        /// <returns></returns>
        Task PublishChannelChangeAsync(Guid channelId, ChangeItem change, CancellationToken ct = default);

        /// <summary>
        /// Deletes the virtualized thumbnails.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task DeleteVirtualizedThumbnailsAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Gets all channels.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        Task<IEnumerable<IChannel>> GetChannels(ChannelsRequest request, CancellationToken ct = default);

        /// <summary>
        /// Gets all armada channels asynchronously.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<IChannel>> GetAllAsync(CancellationToken ct = default);

        /// <summary>
        /// Gets the all subscribed asynchronous.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<IChannel>> GetAllSubscribedAsync(CancellationToken ct = default);

        /// <summary>
        /// Gets all write channels.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<IChannel>> GetAllWriteAsync(CancellationToken ct = default);

        /// <summary>
        /// Gets all accessible global channels.
        /// </summary>
        /// <returns></returns>
        Task<IChannelSearchResult> GetGlobalChannelsResultAsync(int page, int count, string pagingState, CancellationToken ct = default);

        /// <summary>
        /// Asynchronously executes the specified search request.
        /// </summary>
        /// <param name="searchRequest">The search request.</param>
        /// <returns></returns>
        Task<IAdvancedContentSearchResult> SearchAsync(SearchRequest searchRequest, CancellationToken ct = default, params string[] claims);

        /// <summary>
        /// Searches the asynchronous.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task<IAdvancedContentSearchResult> SearchAsync(IChannel channel, SearchRequest searchRequest, CancellationToken ct = default, params string[] claims);

        /// <summary>
        /// Search all channels.
        /// </summary>
        /// <param name="searchRequest">The search request.</param>
        /// <returns></returns>
        Task<ICrossChannelSearchResult> GetCrossChannelSearchResultAsync(SearchRequest searchRequest, CancellationToken ct = default, params string[] claims);

        /// <summary>
        /// Removes the content from channel asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        Task RemoveContentFromChannelAsync(IChannel channel, IContent[] content, CancellationToken ct = default);

        /// <summary>
        /// Asynchronously deletes the channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task<bool> DeleteChannelAsync(IChannel channel, CancellationToken ct = default);


        /// <summary>
        /// Updates the channel asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="channelName">Name of the channel.</param>
        /// <param name="channelDescription">The channel description.</param>
        /// <param name="channelDownloadLocation">The channel download location.</param>
        /// <returns></returns>
        Task<bool> UpdateAsync(IChannel channel, string channelName, string channelDescription, string channelDownloadLocation, CancellationToken ct = default);

        /// <summary>
        /// Subscribes the specified channel group asynchronously.
        /// </summary>
        /// <param name="channelGroupId">The channel group identifier.</param>
        /// <returns></returns>
        Task SubscribeChannelGroupAsync(Guid channelGroupId, CancellationToken ct = default);

        /// <summary>
        /// Gets the channel item count asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task<int> GetContentCount(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Gets the shared users asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task<List<ISharedUser>> GetSharedUsersAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Shares the channel asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="user">The user.</param>
        /// <returns></returns>
        Task<List<ISharedUser>> ShareChannelAsync(IChannel channel, List<ISharedUser> user, CancellationToken ct = default);

        /// <summary>
        /// Sets the is subscribed asnychronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="isSubscribed">if set to <c>true</c> [is subscribed].</param>
        /// <returns></returns>
        Task<bool> SetChannelIsSubscribedAsync(IChannel channel, bool isSubscribed, CancellationToken ct = default);

        /// <summary>
        /// Sets the is subscribed getting updated returned channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="isSubscribed">if set to <c>true</c> [is subscribed].</param>
        /// <returns></returns>
        Task<IChannel> SetIsSubscribedGetChannelAsync(IChannel channel, bool isSubscribed, CancellationToken ct = default);

        /// <summary>
        /// Copies content from the source channel to the destination channel.
        /// </summary>
        /// <param name="source">The source channel.</param>
        /// <param name="destination">The destination channel.</param>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        Task CopyContentAsync(IChannel source, IChannel destination, IList<IContent> content, CancellationToken ct = default);

        /// <summary>
        /// Return flag configurations for flag channel type
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        Task<List<IFlagConfiguration>> GetFlagConfigurationsAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Unlocks the channel.
        /// </summary>
        /// <param name="channel">Instance of the channel to unlock</param>
        /// <returns>The unlock token that can be used to get back in the channel</returns>
        Task<string> UnlockChannelAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Gets the connector for the channel asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task<IConnectorService> GetConnectorAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Validates the connector's authorization assynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns></returns>
        Task<bool> AuthorizeConnectorAsync(IChannel channel, CancellationToken ct = default);

        /// <summary>
        /// Authorizes the connector with credentials asynchronously.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        Task<bool> AuthorizeConnectorWithCredentialsAsync(IChannel channel, string username, string password, CancellationToken ct = default);

        /// <summary>
        /// Identifier-based lookup; the overload below takes a ChannelRequest and returns a
        /// ChannelModel instead.
        /// </summary>
        Task<IChannel> GetChannelAsync(Guid channelId, CancellationToken ct = default);

        /// <summary>
        /// Gets the specified channel asynchronously.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        Task<ChannelModel> GetChannelAsync(ChannelRequest id, CancellationToken ct = default);

        /// <summary>
        /// Factory for thumbnail chain of responsiblity.
        /// </summary>
        /// <returns></returns>
        IThumbnailProvider BuildThumbnailChain();

        /// <summary>
        /// Factory for channel thumbnail chain of responsibility.
        /// </summary>
        /// <returns></returns>
        IChannelThumbnailProvider BuildChannelThumbnailChain();

        /// <summary>
        /// Gets the channel factory.
        /// </summary>
        /// <value>
        /// The channel factory.
        /// </value>
        IChannelFactory ChannelFactory { get; }

        /// <summary>
        /// Adds the or update current publish channel.
        /// </summary>
        /// <param name="channelId">The channel identifier.</param>
        /// <param name="isPublishing">if set to <c>true</c> [is publishing].</param>
        void AddOrUpdateCurrentPublishChannel(Guid channelId, bool isPublishing);

        /// <summary>
        /// Determines whether the [is channel publishing] [the specified channel identifier].
        /// </summary>
        /// <param name="channelId">The channel identifier.</param>
        /// <returns>
        ///   <c>true</c> if [is channel publishing] [the specified channel identifier]; otherwise, <c>false</c>.
        /// </returns>
        bool IsChannelPublishing(Guid channelId);
    }
}
