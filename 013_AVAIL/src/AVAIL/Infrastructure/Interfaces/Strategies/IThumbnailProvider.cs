using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces.Strategies
{
    public interface IThumbnailProvider
    {
        IThumbnailProvider Successor { get; set; }

        /// <summary>
        /// Returns object, so callers must cast the result; this contract does not fix its type.
        /// </summary>
        Task<object> HandleAsync(IContent content, string path, ThumbnailType thumbnailType, CancellationToken token);

        /// <summary>
        /// The same for the content without a path of the caller's: the provider finds the content's
        /// own path.
        /// </summary>
        Task<object> HandleAsync(IContent content, ThumbnailType thumbnailType, CancellationToken token);
    }
}
