/*
 * Recognises Vimeo links in the newest location and turns them into a player embed URL containing
 * the numeric video id.
 */
using AVAIL.Infrastructure.Interfaces;
using System.Text.RegularExpressions;

namespace Hydrogen.Net.Core.Models.Path
{
    internal class VimeoPathStrategy : BrowsablePathStrategyBase
    {
        /// <summary>
        /// The video id is inserted at {0}; the rest of the query string is kept as given.
        /// </summary>
        private static readonly string EMBED_URL = "https://player.vimeo.com/video/{0}?h=74099a5ede&color=007070";

        private static readonly Regex mExpression = new Regex("(?:https?:\\/\\/)?(?:www\\.)?(?:vimeo\\.com\\/)(?:.*\\/)?(\\d+)");

        public VimeoPathStrategy()
        {
        }
        public VimeoPathStrategy(IContent content) : base(content)
        {
        }

        public override object Path
        {
            get
            {
                // When no id is found, _path stays null and the lookup is tried again on the next
                // read.
                if (_path == null)
                {
                    var id = GetVideoId();
                    if (id != null)
                    {
                        _path = string.Format(EMBED_URL, id);
                    }
                }
                return _path;
            }
        }

        public override bool CanHandle(IContent content, out ILocation location)
        {
            location = null;

            var result = _location != null && mExpression.Match(_location.Value).Success;

            if (result)
            {
                location = _location;
            }

            return result;
        }

        private string GetVideoId()
        {
            var match = mExpression.Match(_location.Value);
            if (!match.Success)
                return null;

            return match.Groups[1].Value;
        }
    }
}
