namespace AVAIL.Infrastructure.Interfaces
{
    using AVAIL.Infrastructure.Interfaces.Strategies;
    using AVAIL.Infrastructure.Models;
    using AVAIL.Infrastructure.Models.Channels;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Security.Claims;

    /// <summary>
    /// A channel model shared between the client and the server API; Merge and Copy below depend on
    /// its properties keeping default values to mean "not set".
    /// </summary>
    public interface IChannel : IDomainModel<Guid>
    {
        /// <summary>
        /// Gets or sets the authorization code.
        /// </summary>
        /// <value>
        /// The authorization code.
        /// </value>
        string AuthorizationCode { get; set; }

        /// <summary>
        /// Gets or sets the authorization URL.
        /// </summary>
        /// <value>
        /// The authorization URL.
        /// </value>
        string AuthorizationUrl { get; set; }

        /// <summary>
        /// Gets or sets the name of the author.
        /// </summary>
        /// <value>
        /// The name of the author.
        /// </value>
        string AuthorName { get; set; }

        /// <summary>
        /// Gets or sets the authentication end point.
        /// </summary>
        /// <value>
        /// The authentication end point.
        /// </value>
        string AuthEndPoint { get; set; }

        /// <summary>
        /// Gets or sets the creator user identifier.
        /// </summary>
        /// <value>
        /// The creator user identifier.
        /// </value>
        Guid CreatorUserId { get; set; }

        /// <summary>
        /// Gets or sets the content count.
        /// </summary>
        /// <value>
        /// The content count.
        /// </value>
        int ContentCount { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail path of the preview image.
        /// </summary>
        /// <value>
        /// The thumbnail path of the preview image.
        /// </value>
        string PreviewImage { get; set; }


        /// <summary>
        /// Gets or sets the download location.
        /// </summary>
        /// <value>
        /// The download location.
        /// </value>
        string DownloadLocation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is global.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is global; otherwise, <c>false</c>.
        /// </value>
        bool IsGlobal { get; set; }

        /// <summary>
        /// Gets or sets the parameter.
        /// </summary>
        /// <value>
        /// The parameter.
        /// </value>
        IParameterTemplate ParameterTemplate { get; set; }

        /// <summary>
        /// Gets or sets the source channel identifier.
        /// </summary>
        /// <value>
        /// The source channel identifier.
        /// </value>
        Guid SourceChannelId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is subscribed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is subscribed; otherwise, <c>false</c>.
        /// </value>
        bool IsSubscribed { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        string UserName { get; set; }

        /// <summary>
        /// Gets or sets the user email.
        /// </summary>
        /// <value>
        /// The user email.
        /// </value>
        string UserEmail { get; set; }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>
        /// The price.
        /// </value>
        double Price { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is free.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is free; otherwise, <c>false</c>.
        /// </value>
        bool IsFree { get; set; }

        /// <summary>
        /// Gets or sets the purchase URL.
        /// </summary>
        /// <value>
        /// The purchase URL.
        /// </value>
        string PurchaseUrl { get; set; }

        /// <summary>
        /// Gets or sets the information URL.
        /// </summary>
        /// <value>
        /// The information URL.
        /// </value>
        string InfoUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is offline.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is offline; otherwise, <c>false</c>.
        /// </value>
        bool IsOffline { get; set; }

        /// <summary>
        /// Read-only here, so implementations work it out from other state rather than accepting it
        /// from callers.
        /// </summary>
        bool IsShared { get; }

        /// <summary>
        /// Gets or sets the id of the user the channel is shared with.
        /// </summary>
        /// <value>
        /// The user id.
        /// </value>
        Guid SharedWithUserId { get; set; }

        /// <summary>
        /// Identifies the connector that backs this channel; GetConnectorAsync and the connector
        /// authorization calls resolve it from the channel.
        /// </summary>
        Guid ConnectorId { get; set; }

        /// <summary>
        /// Gets or sets the publish status.
        /// </summary>
        /// <value>
        /// The publish status.
        /// </value>
        PublishStatusEnum PublishStatus { get; set; }

        /// <summary>
        /// Gets or sets the cloud endpoint used for the publish. Guid or Guid/AVAID
        /// </summary>
        /// <value>
        /// The cloud endpoint.
        /// </value>
        string PublishCloudEndpoint { get; set; }

        /// <summary>
        /// Gets or sets the cloud endpoint used for the publish.
        /// </summary>
        /// <value>
        /// The cloud endpoint.
        /// </value>
        string PublishCloudProvider { get; set; }

        /// <summary>
        /// Gets or sets the cloud endpoint for thumbnails. Guid or Guid/AVAID.
        /// </summary>
        /// <value>
        /// The cloud endpoint.
        /// </value>
        string ThumbnailCloudEndpoint { get; set; }

        /// <summary>
        /// Gets or sets the cloud provider for thumbnails.
        /// </summary>
        /// <value>
        /// The cloud provider.
        /// </value>
        string ThumbnailCloudProvider { get; set; }

        /// <summary>
        /// Gets or sets the cloud channel identifier.
        /// </summary>
        /// <value>
        /// The cloud channel identifier.
        /// </value>
        Guid CloudChannelId { get; set; }

        /// <summary>
        /// The type of channel
        /// </summary>
        ChannelTypeEnum Type { get; set; }

        /// <summary>
        /// Gets or sets the claims.
        /// </summary>
        /// <value>
        /// The claims.
        /// </value>
        IEnumerable<Claim> Claims { get; set; }

        /// <summary>
        /// Describes how content from this channel is laid out and what goes with it when
        /// downloaded: strategy, folder structure, whether thumbnails are included, and metadata.
        /// </summary>
        IChannelDownloadScheme DownloadScheme { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is claims identity set.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is claims identity set; otherwise, <c>false</c>.
        /// </value>
        bool IsClaimsIdentitySet { get; }

        /// <summary>
        /// Gets or sets the lenses.
        /// </summary>
        /// <value>
        /// The lenses.
        /// </value>
        IList<Lens> Lenses { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail provider.
        /// </summary>
        /// <value>
        /// The thumbnail provider.
        /// </value>
        [JsonIgnore]
        IChannelThumbnailProvider ThumbnailProvider { get; set; }

        /// <summary>
        /// Gets or sets the UI state.
        /// </summary>
        /// <value>
        /// The UI state.
        /// </value>
        ChannelUIState UIState { get; set; }

        /// <summary>
        /// Gets the value of the specified claim.
        /// </summary>
        /// <value>
        /// The value of the specified claim.
        /// </value>
        /// <param name="claimType">Type of the claim.</param>
        /// <returns></returns>
        string this[string claimType] { get; }

        /// <summary>
        /// Gets the specified claims associated object contained in the value field.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="claimType">Type of the claim.</param>
        /// <returns></returns>
        T GetObject<T>(string claimType);

        /// <summary>
        /// Create new channel instance with the same properties as this instance.
        /// </summary>
        /// <returns></returns>
        IChannel Copy();

        /// <summary>
        /// Take any property with a non-default value from <paramref name="channel"/> and
        /// assign it to the same property this instance.
        /// </summary>
        /// <remarks>
        /// This essentially takes a channel created by the client, or just grabbed from the AVAIL.Web.Api,
        /// and assigns any non-default values to this instance. This is very useful when the server has changed any
        /// property (such as assigning an id or something) and returns a new channel instance. Often times you will want
        /// to assign any properties from the instance returned from the server to the local representation of the channel.
        /// </remarks>
        /// <param name="channel">The channel.</param>
        void Merge(IChannel channel);
    }

    /// <summary>
    /// One claim entry of a channel, pairing a permission with a value.
    /// </summary>
    public interface IChannelClaimItem
    {
        /// <summary>
        /// Serializers that honour DefaultValue can omit this member when it equals "Permission",
        /// so a reader must apply the same default to restore it.
        /// </summary>
        [DefaultValue("Permission")]
        string Permission { get; set; }

        /// <summary>
        /// The value the permission applies to.
        /// </summary>
        string Value { get; set; }
    }

    /// <summary>
    /// Holds the claim entries of a channel as one list, in the order they were added.
    /// </summary>
    public interface IChannelClaims
    {
        IList<IChannelClaimItem> ChannelClaimItems { get; set; }
    }

    /// <summary>
    /// Download settings that belong to one channel; IChannel.DownloadScheme carries them.
    /// </summary>
    public interface IChannelDownloadScheme
    {
        /// <summary>
        /// Gets or sets the strategy.
        /// </summary>
        /// <value>
        /// The strategy.
        /// </value>
        string Strategy { get; set; }

        /// <summary>
        /// Gets or sets the download method.
        /// </summary>
        /// <value>
        /// The download method.
        /// </value>
        string DownloadMethod { get; set; }

        /// <summary>
        /// Gets or sets the folder structure.
        /// </summary>
        /// <value>
        /// The folder structure.
        /// </value>
        FolderStructureEnum FolderStructure { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include thumbnail].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [include thumbnail]; otherwise, <c>false</c>.
        /// </value>
        bool IncludeThumbnail { get; set; }

        /// <summary>
        /// Gets or sets the metadata identifier.
        /// </summary>
        /// <value>
        /// The metadata identifier.
        /// </value>
        Guid MetadataId { get; set; }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        Dictionary<string, string> Metadata { get; set; }
    }



    /// <summary>
    /// Records that one user follows one channel, identified by the pair ChannelId and AvailUserId.
    /// </summary>
    public interface IChannelFollow
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the channel identifier.
        /// </summary>
        /// <value>
        /// The channel identifier.
        /// </value>
        Guid ChannelId { get; set; }

        /// <summary>
        /// Gets or sets the avail user identifier.
        /// </summary>
        /// <value>
        /// The avail user identifier.
        /// </value>
        Guid AvailUserId { get; set; }

    }
}
