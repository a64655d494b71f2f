using System.Collections.Generic;
using System.Threading.Tasks;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// The desktop's link to the CAD plug-in. Its calls are declared where their callers are built.
    /// </summary>
    public interface IPluginService
    {
        /// <summary>
        /// Hands the content of the channel to the plug-in to load; isAuthor tells it the user may
        /// write back to the channel.
        /// </summary>
        Task Send(IChannel channel, IList<IContent> content, bool isAuthor);

        /// <summary>
        /// The content is being dragged from the desktop into the host application.
        /// </summary>
        Task Drag(IChannel channel, IList<IContent> content);
    }
}
