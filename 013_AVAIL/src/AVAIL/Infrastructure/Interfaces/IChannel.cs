using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace AVAIL.Infrastructure.Interfaces;

public interface IChannel : IDomainModel<Guid>
{
    string AuthorizationCode { get; set; }
    string AuthorizationUrl { get; set; }
    string AuthorName { get; set; }
    string AuthEndPoint { set; get; }
    Guid CreatorUserId { get; set; }
    int ContentCount { get; set; }
    string Description { get; set; }
    string Name { get; set; }
    string PreviewImage { get; set; }
    string DownloadLocation { get; set; }
    bool IsGlobal { get; set; }
    IParameterTemplate ParameterTemplate { get; set; }
    /// <summary>
    /// SourceChannelId, SharedWithUserId and ConnectorId are Guids, so an unset one reads as
    /// Guid.Empty, not null.
    /// </summary>
    Guid SourceChannelId { get; set; }
    bool IsSubscribed { get; set; }
    string UserName { get; set; }
    string UserEmail { get; set; }
    double Price { get; set; }
    bool IsFree { get; set; }
    string PurchaseUrl { get; set; }
    string InfoUrl { get; set; }
    bool IsOffline { get; set; }
    /// <summary>
    /// Has no setter, unlike IsGlobal, IsSubscribed and IsOffline.
    /// </summary>
    bool IsShared { get; }
    Guid SharedWithUserId { get; set; }
    Guid ConnectorId { get; set; }

    // Connector
    string PublishCloudEndpoint { get; set; }
    /// <summary>
    /// Endpoint and provider come in pairs: one pair for publishing and one for thumbnails.
    /// </summary>
    string PublishCloudProvider { get; set; }
    string ThumbnailCloudEndpoint { get; set; }
    string ThumbnailCloudProvider { get; set; }

    // Cloud
    Guid CloudChannelId { get; set; } // must be set by the client

    // This is critical. This is how the Desktop Client knows what to do with the channel
    ChannelTypeEnum Type { get; set; }

    /// <summary>
    /// Claims that came in from the authorization process
    /// </summary>
    IEnumerable<Claim> Claims { get; set; }

    /// <summary>
    /// Is the claims identity set? Set internally in the `IChannel` when `Claims` is set
    /// </summary>
    bool IsClaimsIdentitySet { get; }

    /// <summary>
    /// easily access claims by a simple index for the claim type
    /// </summary>
    string this[string claimType] { get; }

    /// <summary>
    /// Get an object from the claims
    /// </summary>
    /// <param name="claimType"></param>
    /// <returns></returns>
    T GetObject<T>(string claimType);
}
