using System.Threading;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces.Strategies
{
    /// <summary>
    /// A link in the chain that finds a channel's thumbnail; a link that cannot answer passes the
    /// channel on to its Successor.
    /// </summary>
    public interface IChannelThumbnailProvider
    {
        IChannelThumbnailProvider Successor { get; set; }

        /// <summary>
        /// Returns either an image object or an image URI string.
        /// </summary>
        Task<object> HandleAsync(IChannel channel, CancellationToken token);
    }
}
