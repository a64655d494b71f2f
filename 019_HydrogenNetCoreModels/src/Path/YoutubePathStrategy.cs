/*
 * Recognises YouTube links in the newest location with the shared pattern, and builds the shared
 * embed URL from the captured video id.
 */
using AVAIL.Infrastructure.Interfaces;
using System.Text.RegularExpressions;

namespace Hydrogen.Net.Core.Models.Path
{
    internal class YoutubePathStrategy : BrowsablePathStrategyBase
    {
        public YoutubePathStrategy()
        {
        }
        public YoutubePathStrategy(IContent content) : base(content)
        {
        }

        public override object Path
        {
            get
            {
                if (_path == null)
                {
                    _path = string.Format(_youtubeEmbedUrl, GetVideoId());
                }
                return _path;
            }
        }

        public override bool CanHandle(IContent content, out ILocation location)
        {
            location = null;

            // Acceptance needs only a pattern match, not a valid 11-character id.
            bool result = _location != null && _youtubeRegex.Match(_location.Value).Success;

            if (result)
            {
                location = _location;
            }

            return result;
        }

        private string GetVideoId()
        {
            Match match = _youtubeRegex.Match(_location.Value);
            if (match == null || match.Groups[7].Length != 11)
                return null;

            return match.Groups[7].Value;
        }
    }
}
