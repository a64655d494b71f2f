/*
 * Describes a content item keyed by a Guid, holding its titles, flags, channels, claims,
 * locations, parameters, metadata, thumbnail, and the ids of its source channel, source content
 * and account.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;

using Newtonsoft.Json;

using AVAIL.Infrastructure.Interfaces.Strategies;


namespace AVAIL.Infrastructure.Interfaces
{
    public interface IContent : IDomainModel<Guid>
    {
        string Avaid { get; set; }

        string Title { get; set; }

        string DisplayTitle { get; set; }

        bool IsFlagged { get; set; }

        bool IsDynamicPath { get; set; }

        IList<IChannel> Channels { get; set; }

        ICollection<Claim> Claims { get; }

        IList<ILocation> Locations { get; set; }

        /// <summary>
        /// Newtonsoft.Json skips this property, so serialized content carries no parameters.
        /// </summary>
        [JsonIgnore]
        IList<IParameter> Parameters { get; set; }

        Metadata Metadata { get; set; }

        IThumbnail Thumbnail { get; set; }

        [JsonIgnore]
        IThumbnailProvider ThumbnailProvider { get; set; }

        Guid SourceChannelId { get; set; }

        Guid SourceContentId { get; set; }

        Guid AccountId { get; set; }
        
        string SHA256Hash { get; set; }
    }
}
