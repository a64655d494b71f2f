using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Authorization
{
    /// <summary>
    /// Asks for the user's claims on the target channel to be loaded into it.
    /// </summary>
    public class LoadClaimsAuthArgs : IAuthorizationArgs
    {
        public ILocalCredentials Credentials { get; set; }

        public IChannel TargetChannel { get; set; }
    }
}
