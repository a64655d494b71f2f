/*
 * Describes a connector service and maps it to a Channel of connector type.
 */
using AVAIL.Infrastructure;
using System;

namespace Hydrogen.Net.Core.Models
{
    public class ConnectorService : AVAIL.Infrastructure.Interfaces.IConnectorService
    {
        public Guid id { get; set; }

        public string title { get; set; }

        public bool isAuthOnClientSideNeeded { get; set; }
        public bool canIncludeMinimizedRawData { get; set; }
        public string mainUrl { get; set; }
        public bool hasFolderHierarchyStructure { get; set; }
        public bool isConnectedToAccount { get; set; }
        public string largePreview { get; set; }
        public string thumbnailPreview { get; set; }

        /// <summary>
        /// Id and ConnectorId both take the connector's id, and the channel gets a fixed
        /// CreatorUserId. Content count starts at zero, with empty strings or Guid.Empty for
        /// description, authorization URL, cloud ids and every publish and thumbnail endpoint and
        /// provider. Only largePreview is used as the preview image; thumbnailPreview and the flags
        /// are not carried over.
        /// </summary>
        public Channel ConvertToChannel() => new Channel
        {
            Id = this.id,
            ConnectorId = this.id,
            Name = this.title,
            PreviewImage = this.largePreview,
            Type = ChannelTypeEnum.Connector,
            ContentCount = 0,
            Description = string.Empty,
            CreatorUserId = new Guid( "ebf49293-4a2f-e611-b9d6-06b1db595d23" ),
            ParameterTemplate = new ParameterTemplate(),
            UserEmail = this.title,
            AuthorizationUrl = string.Empty,
            IsGlobal = false,
            CloudChannelId = Guid.Empty,
            SourceChannelId = Guid.Empty,
            PublishCloudEndpoint = string.Empty,
            PublishCloudProvider = string.Empty,
            ThumbnailCloudEndpoint = string.Empty,
            ThumbnailCloudProvider = string.Empty
        };
    }
}
