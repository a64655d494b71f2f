/*
 * Base for browse-path strategies. The content constructor stores the content and puts its newest
 * location with a non-null Value into _location. Subclasses test _location in CanHandle and turn
 * it into a Path, which they cache in _path.
 */
using AVAIL.Infrastructure.Interfaces;
using System.Linq;
using System.Text.RegularExpressions;

namespace Hydrogen.Net.Core.Models.Path
{
    public abstract class BrowsablePathStrategyBase
    {
        protected BrowsablePathStrategyBase() { }

        public BrowsablePathStrategyBase(IContent content)
        {
            _content = content;
            _location = GetFirstAccessibleLocation();
        }

        public virtual ILocation GetFirstAccessibleLocation()
        {
            // Content.Locations must not be null. The result is null when no location has a Value.
            return _content.Locations.OrderByDescending(l => l.DateCreated).FirstOrDefault(x => x.Value != null);
        }
        public abstract object Path { get; }

        public abstract bool CanHandle(IContent content, out ILocation location);

        protected IContent _content;
        protected ILocation _location;
        protected object _path;

        internal static readonly string _youtubeEmbedUrl = "https://www.youtube.com/embed/{0}?autoplay=0";
        /// <summary>
        /// Group 7 captures the text after the last marker such as "youtu.be/" or "watch?v=",
        /// stopping at #, &amp; or ?. Callers accept it as a video id only if it is 11 characters
        /// long.
        /// </summary>
        internal static readonly Regex _youtubeRegex =
            new Regex(@"^.*((youtu.be\/)|(v\/)|(\/u\/\w\/)|(embed\/)|(watch\?))\??v?=?([^#\&\?]*).*");
    }
}
