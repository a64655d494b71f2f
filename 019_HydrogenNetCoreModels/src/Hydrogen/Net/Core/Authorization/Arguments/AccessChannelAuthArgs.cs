using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Authorization.Arguments
{
    /// <summary>
    /// Asks whether the user may access the target channel. InvalidateClaims asks for the cached
    /// channels and claims to be dropped first, so newly unlocked channels are seen.
    /// </summary>
    public class AccessChannelAuthArgs : IAuthorizationArgs
    {
        public ILocalCredentials Credentials { get; set; }

        public IChannel TargetChannel { get; set; }

        public bool InvalidateClaims { get; set; }
    }
}
