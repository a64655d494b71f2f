using System;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Common.Logging;
using static Hydrogen.Net.Core.Events.NavigationEvents;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Holds the link the application was opened with (LinkHandler stores it, also when a second
    /// start hands its link to the running application) and resolves it into channel, content and
    /// query. The link's last path segment is the link id the links service knows, e.g.
    /// "priravio:0f8fad5b-d9cb-469f-a165-70867728950e".
    /// </summary>
    public class LinkNavigationService : ILinkNavigationService
    {
        #region fields
        private static readonly ILog LOG = LogManager.GetLogger("Hydrogen.Net");

        /// <summary>
        /// Static, because the link arrives on a LinkHandler object the IPC channel creates.
        /// </summary>
        private static string _link;

        private readonly ILinkService _linkService;
        #endregion

        #region constructors
        public LinkNavigationService(ILinkService linkService)
        {
            _linkService = linkService;
        }
        #endregion

        #region methods
        /// <summary>
        /// Keeps the link until Get takes it; a later link replaces one not yet taken. The app is
        /// told at once, so it opens the link.
        /// </summary>
        public static void Store(string link)
        {
            LOG.Debug("Link stored: " + link);
            Interlocked.Exchange(ref _link, link);
            EventAggregator.GetEvent<LinkNavigationEvent>().Publish();
        }

        /// <summary>
        /// Takes the stored link and resolves it; null when no link is stored. A link is resolved
        /// once.
        /// </summary>
        public async Task<ILink> Get()
        {
            var link = Interlocked.Exchange(ref _link, null);
            if (string.IsNullOrEmpty(link))
            {
                return null;
            }

            return await _linkService.GetLinkAsync(LinkId(new Uri(link))).ConfigureAwait(false);
        }

        /// <summary>
        /// The last segment of the path, decoded.
        /// </summary>
        private static string LinkId(Uri link)
        {
            var path = link.AbsolutePath.Trim('/');
            return Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
        }
        #endregion
    }
}
