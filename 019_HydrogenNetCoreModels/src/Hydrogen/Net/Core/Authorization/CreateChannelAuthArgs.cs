using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Authorization
{
    /// <summary>
    /// Asks whether the user may create a channel.
    /// </summary>
    public class CreateChannelAuthArgs : IAuthorizationArgs
    {
        public ILocalCredentials Credentials { get; set; }
    }
}
