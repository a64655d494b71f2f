using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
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

            return channel.Claims.Grants(string.Format(format, channel.Id));
        }

        /// <summary>
        /// Whether a claim of the type is there and its value is not "false".
        /// </summary>
        internal static bool Grants(this IEnumerable<Claim> claims, string type)
        {
            return claims.Any(claim => claim.Type == type && !(bool.TryParse(claim.Value, out var granted) && !granted));
        }
    }
}
