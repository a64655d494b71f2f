using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Authorization
{
    /// <summary>
    /// Asks whether the signed-in user may use the application.
    /// </summary>
    public class UseApplicationAuthArgs : IAuthorizationArgs
    {
        public ILocalCredentials Credentials { get; set; }
    }
}
