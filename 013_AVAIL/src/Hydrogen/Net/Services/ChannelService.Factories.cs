using System;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Interfaces.Factories;
using AVAIL.Infrastructure.Interfaces.Strategies;
using Hydrogen.Net.Core.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// The channel factory and the thumbnail chains of the channel service.
    /// </summary>
    public partial class ChannelService
    {
        /// <summary>
        /// Content thumbnails: the web previews the server lists for the content.
        /// </summary>
        public IThumbnailProvider BuildThumbnailChain()
        {
            return new WebThumbnailProvider();
        }

        /// <summary>
        /// Channel thumbnails: the channel's preview image.
        /// </summary>
        public IChannelThumbnailProvider BuildChannelThumbnailChain()
        {
            return new PreviewImageChannelThumbnailProvider();
        }

        /// <summary>
        /// Builds new Hydrogen.Net.Core channels with a fresh id, carrying the service's channel
        /// thumbnail chain.
        /// </summary>
        private sealed class HydrogenChannelFactory : IChannelFactory
        {
            private readonly ChannelService _service;

            public HydrogenChannelFactory(ChannelService service)
            {
                _service = service;
            }

            public IChannel CreateChannel(string name, string description, bool isGlobal, Guid creatorUserId, string creatorEmail)
            {
                return new Channel
                {
                    Id = Guid.NewGuid(),
                    Name = name,
                    Description = description,
                    IsGlobal = isGlobal,
                    CreatorUserId = creatorUserId,
                    UserEmail = creatorEmail,
                    ThumbnailProvider = _service.BuildChannelThumbnailChain()
                };
            }
        }

        /// <summary>
        /// Answers the channel's preview image (an image URI), or passes the channel on when it has
        /// none.
        /// </summary>
        private sealed class PreviewImageChannelThumbnailProvider : IChannelThumbnailProvider
        {
            public IChannelThumbnailProvider Successor { get; set; }

            public Task<object> HandleAsync(IChannel channel, CancellationToken token)
            {
                if (!string.IsNullOrEmpty(channel.PreviewImage))
                {
                    return Task.FromResult<object>(channel.PreviewImage);
                }

                return Successor != null ? Successor.HandleAsync(channel, token) : Task.FromResult<object>(null);
            }
        }

        /// <summary>
        /// Answers the web preview URI of the content (large for the large types, small otherwise);
        /// the SkipWebProvider types, and content without a preview, go to the successor.
        /// </summary>
        private sealed class WebThumbnailProvider : IThumbnailProvider
        {
            public IThumbnailProvider Successor { get; set; }

            public Task<object> HandleAsync(IContent content, string path, ThumbnailType thumbnailType, CancellationToken token)
            {
                string preview = null;
                switch (thumbnailType)
                {
                    case ThumbnailType.SkipWebProvider:
                    case ThumbnailType.LargeSkipWebProvider:
                        break;
                    case ThumbnailType.LargePreview:
                        preview = content.Thumbnail?.LargePreview;
                        break;
                    default:
                        preview = content.Thumbnail?.SmallPreview;
                        break;
                }

                if (!string.IsNullOrEmpty(preview))
                {
                    return Task.FromResult<object>(preview);
                }

                return Successor != null ? Successor.HandleAsync(content, path, thumbnailType, token) : Task.FromResult<object>(null);
            }

            public Task<object> HandleAsync(IContent content, ThumbnailType thumbnailType, CancellationToken token)
            {
                return HandleAsync(content, null, thumbnailType, token);
            }
        }
    }
}
