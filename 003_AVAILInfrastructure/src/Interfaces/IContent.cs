namespace AVAIL.Infrastructure.Interfaces
{
    using AVAIL.Infrastructure.Interfaces.Strategies;
    using AVAIL.Infrastructure.Models;
    using AVAIL.Infrastructure.Models.Requests;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Security.Claims;

    /// <summary>
    /// A content item; Merge and Copy move its state between the copy held locally and the copy
    /// returned by the server.
    /// </summary>
    public interface IContent : IDomainModel<Guid>
    {
        /// <summary>
        /// Gets or sets the avaid.
        /// </summary>
        /// <value>
        /// The avaid.
        /// </value>
        string Avaid { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; set; }

        /// <summary>
        /// The stored file name of the content (the title is what users see).
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The parts of a content item made of several (e.g. pages); empty for a single file.
        /// </summary>
        IList<IContent> Children { get; set; }

        /// <summary>
        /// Gets or sets the display title.
        /// </summary>
        /// <value>
        /// The display title.
        /// </value>
        string DisplayTitle { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is flagged.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is flagged; otherwise, <c>false</c>.
        /// </value>
        bool IsFlagged { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance contains related content.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has related content; otherwise, <c>false</c>.
        /// </value>
        bool HasRelatedContent { get; set; }

        /// <summary>
        ///  Gets or sets a value indicating whether this instance represents a dynamic path.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this is a dynamic path; otherwise, <c>false</c>.
        /// </value>
        bool IsDynamicPath { get; set; }

        /// <summary>
        /// Gets or sets the path the content was indexed from.
        /// </summary>
        string IndexPath { get; set; }

        /// <summary>
        /// Gets or sets the channels.
        /// </summary>
        /// <value>
        /// The channels.
        /// </value>
        IList<IChannel> Channels { get; set; }

        /// <summary>
        /// Gets the claims.
        /// </summary>
        /// <value>
        /// The claims.
        /// </value>
        ICollection<Claim> Claims { get; }

        /// <summary>
        /// Gets or sets the locations.
        /// </summary>
        /// <value>
        /// The locations.
        /// </value>
        IList<ILocation> Locations { get; set; }

        /// <summary>
        /// Gets or sets the parameters.
        /// </summary>
        /// <value>
        /// The parameters.
        /// </value>
        [JsonIgnore]
        IList<IParameter> Parameters { get; set; }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        Metadata Metadata { get; set; }

        /// <summary>
        /// Gets or sets the small seq preview.
        /// <example>~/thumbnail/large/:avaid</example>
        /// </summary>
        /// <value>
        /// The thumbnail.
        /// </value>
        IThumbnail Thumbnail { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail strategy.
        /// </summary>
        /// <value>
        /// The thumbnail strategy.
        /// </value>
        [JsonIgnore]
        IThumbnailProvider ThumbnailProvider { get; set; }

        /// <summary>
        /// Gets or sets the source channel identifier.
        /// </summary>
        /// <value>
        /// The source channel identifier.
        /// </value>
        Guid SourceChannelId { get; set; }

        /// <summary>
        /// Gets or sets the source content identifier.
        /// </summary>
        /// <value>
        /// The source content identifier.
        /// </value>
        Guid SourceContentId { get; set; }

        /// <summary>
        /// Gets or sets the account identifier.
        /// </summary>
        /// <value>
        /// The account identifier.
        /// </value>
        Guid AccountId { get; set; }

        /// <summary>
        /// Lets content be matched by file hash, as IContentCacheItem and UpdateContentHashAsync
        /// also do.
        /// </summary>
        string SHA256Hash { get; set; }

        /// <summary>
        /// Copies this instance
        /// </summary>
        /// <returns></returns>
        IContent Copy();

        /// <summary>
        /// Merges the content.
        /// </summary>
        /// <param name="content">The content.</param>
        void Merge(IContent content);
    }
}
