/*
 * Fallback strategy. It never claims content, and its Path is _path, which this class never sets,
 * so Path is null.
 */
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models.Path
{
    // no-op handler
    internal class DefaultPathStrategy : BrowsablePathStrategyBase
    {
        public DefaultPathStrategy()
        {
        }
        public DefaultPathStrategy(IContent content) : base(content)
        {
        }

        public override object Path => _path;
        public override bool CanHandle(IContent content, out ILocation location)
        {
            // The base's location is passed out even though the result is false.
            location = _location;
            return false;
        }
    }
}
