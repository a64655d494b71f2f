using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Resolves the link the application was opened with.
    /// </summary>
    public interface ILinkNavigationService
    {
        /// <summary>
        /// Uses the URI, decodes and translates the link into it's basic components.
        /// </summary>
        /// <returns></returns>
        Task<ILink> Get();
    }
}
