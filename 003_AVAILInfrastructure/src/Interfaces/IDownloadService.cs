namespace AVAIL.Infrastructure.Interfaces
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs downloads; DownloadContent completes whether the download succeeds or fails, so success
    /// must be read from the Result.
    /// </summary>
    public interface IDownloadService : IService
    {
        /// <summary>
        /// Invoke a download of the specified content and yield when finished
        /// regardless of success or failure.
        /// </summary>
        /// <param name="request"></param>
        Task<Result<IDownloadContentResult>> DownloadContent(IDownloadContentRequest request, CancellationToken ct = default);

        /// <summary>
        /// Gets the content from cache.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns></returns>
        IContent GetContentFromCache(IContent content);
    }
}
