using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Stores and fetches links; CreateLinkAsync returns the identifier that GetLinkAsync accepts.
    /// </summary>
    public interface ILinkService
    {
        /// <summary>
        /// Asynchronously gets AVAIL link by unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns></returns>
        Task<ILink> GetLinkAsync(string id, CancellationToken ct = default);

        /// <summary>
        /// Creates a link asynchronously.
        /// </summary>
        /// <returns></returns>
        Task<string> CreateLinkAsync(ILink link, CancellationToken ct = default);

    }
}
