namespace AVAIL.Infrastructure.Interfaces
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Performs the upload kinds a cloud job uses: published content, thumbnails and channel
    /// preview images.
    /// </summary>
    public interface ICloudService
    {
        /// <summary>
        /// Performs the publish job upload asyncronously.
        /// </summary>
        /// <returns></returns>
        Task PerformPublishJobUpload(IUploadItem job, CancellationToken ct = default);

        /// <summary>
        /// Performs the thumbnail job upload asyncronously.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <returns></returns>
        Task PerformThumbnailJobUpload(IUploadItem job, CancellationToken ct = default);

        /// <summary>
        /// Performs the channel preview image job upload asyncronously.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <returns></returns>
        Task PerformChannelPreviewImageJobUpload(IUploadItem job, CancellationToken ct = default);

        /// <summary>
        /// Logs the upload item error asyc.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <param name="ex">The ex.</param>
        /// <returns></returns>
        Task LogUploadItemError(IUploadItem job, Exception ex, CancellationToken ct = default);
    }
}
