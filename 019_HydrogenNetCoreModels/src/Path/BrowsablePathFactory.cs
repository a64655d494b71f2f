/*
 * Picks how a content item is browsed. BuildStrategy creates strategies for local files, Vimeo,
 * YouTube, metadata URLs and general URLs, asks each in that order whether it can handle the
 * content, and returns the first that accepts, storing the location it reports. If none accepts,
 * it returns a DefaultPathStrategy and Location is left unchanged.
 */
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models.Path
{
    public class BrowsablePathFactory
    {
        public ILocation Location { get; set; }

        public BrowsablePathFactory(IContent content)
        {
            _content = content;
        }
        public BrowsablePathStrategyBase BuildStrategy()
        {
            BrowsablePathStrategyBase browsablePath = null;
            // The array order sets precedence: a YouTube link that would also pass the general URL
            // test is taken by YoutubePathStrategy, because it is asked first.
            _paths = new BrowsablePathStrategyBase[] {
                new LocalFilePathStrategy(_content),
                new VimeoPathStrategy(_content),
                new YoutubePathStrategy(_content),
                new MetadataUrlPathStrategy(_content),
                new UrlPathStrategy(_content)
            };

            foreach (var path in _paths)
            {
                if (path.CanHandle(_content, out ILocation location))
                {
                    // MetadataUrlPathStrategy always reports a null location, so Location becomes
                    // null when it wins.
                    Location = location;
                    browsablePath = path;
                    break;
                }
            }
            if (browsablePath == null)
            {
                browsablePath = new DefaultPathStrategy(_content);
            }

            return browsablePath;
        }

        #region Private Properties
        private IContent _content { get; set; }
        private BrowsablePathStrategyBase[] _paths;
        #endregion
    }
}
