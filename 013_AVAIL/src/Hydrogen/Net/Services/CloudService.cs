using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models.Requests;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Core.Models.Cloud;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Performs the uploads of cloud jobs through the web API: content published to a cloud
    /// channel, content thumbnails and channel preview images.
    /// </summary>
    public class CloudService : AServiceBase, ICloudService
    {
        public IContentService ContentService { get; }

        public CloudService(ILoginService loginService, IContentService contentService) : base(loginService)
        {
            ContentService = contentService;
        }

        /// <summary>
        /// Puts the job's content in the cloud channel, with its previews, then uploads the
        /// previews that are files on this machine.
        /// </summary>
        public async Task PerformPublishJobUpload(IUploadItem job, CancellationToken ct = default)
        {
            var publishJob = job as PublishJob ?? throw new ArgumentException($"A publish job is needed, not {job?.GetType().Name}.", nameof(job));
            var content = publishJob.Content;
            var previews = new List<string> { content.Thumbnail?.SmallPreview, content.Thumbnail?.LargePreview };

            await ContentService.AddContentToPublishedChannelAsync(publishJob.CloudChannelId, content, previews, ct).ConfigureAwait(false);
            await UploadThumbnailsAsync(content, ct).ConfigureAwait(false);
            LOG.InfoFormat("Published content {0} from channel {1} to cloud channel {2}", content.Id, publishJob.SourceChannelName, publishJob.CloudChannelId);
        }

        /// <summary>
        /// Uploads the content's previews that are files on this machine.
        /// </summary>
        public Task PerformThumbnailJobUpload(IUploadItem job, CancellationToken ct = default)
        {
            var thumbnailJob = job as UploadThumbnailJob ?? throw new ArgumentException($"A thumbnail job is needed, not {job?.GetType().Name}.", nameof(job));
            return UploadThumbnailsAsync(thumbnailJob.Content, ct);
        }

        public Task PerformChannelPreviewImageJobUpload(IUploadItem job, CancellationToken ct = default)
        {
            var previewJob = job as UploadChannelPreviewImageJob ?? throw new ArgumentException($"A channel preview image job is needed, not {job?.GetType().Name}.", nameof(job));
            return Clients().Channels.UpdateChannelPreviewImageAsync(previewJob.ChannelId, previewJob.PreviewImageLocation, ct);
        }

        public Task LogUploadItemError(IUploadItem job, Exception ex, CancellationToken ct = default)
        {
            LOG.Error($"Cloud job {job.JobId} ({job.PayloadType}) for {job.FullPath} failed", ex);
            return Task.CompletedTask;
        }

        private async Task UploadThumbnailsAsync(Content content, CancellationToken ct)
        {
            var previews = new Dictionary<ThumbnailSize, string>
            {
                { ThumbnailSize.SmallPreview, content.Thumbnail?.SmallPreview },
                { ThumbnailSize.LargePreview, content.Thumbnail?.LargePreview }
            };
            foreach (var preview in previews)
            {
                if (string.IsNullOrEmpty(preview.Value) || !File.Exists(preview.Value))
                    continue;

                await Clients().Content.UpdateThumbnailAsync(new ThumbnailUploadRequest { ContentId = content.Id, Size = preview.Key, Path = preview.Value }, ct).ConfigureAwait(false);
            }
        }
    }
}
