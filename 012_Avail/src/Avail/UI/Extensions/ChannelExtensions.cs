using System.Linq;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.Extensions
{
    public static class ChannelExtensions
    {
        /// <summary>
        /// Whether the channel's claims grant the claim whose type is the format filled in with the
        /// channel id (e.g. "Channel.{0}.SeeDelete"). A claim whose value is "false" does not
        /// grant it.
        /// </summary>
        public static bool ContainsFormattedClaim(this IChannel channel, string format)
        {
            if (channel?.Claims == null)
            {
                return false;
            }

            var type = string.Format(format, channel.Id);
            return channel.Claims.Any(claim => claim.Type == type && !(bool.TryParse(claim.Value, out var granted) && !granted));
        }
    }
}
