using System;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.WebAPI.SDK.Clients.Internal
{
    /// <summary>
    /// Authentication and addressing state shared by the clients built from it. V2 clients set
    /// their own base address on their HttpClient and leave BaseAddress as it is.
    /// </summary>
    public class RequestContext
    {
        public string AccessToken { get; set; }
        public Uri BaseAddress { get; set; }
        public string Email { get; set; }
        public string ExternalId { get; set; }
        /// <summary>
        /// Defaults to false, which means requests are expected to carry a token.
        /// </summary>
        public bool AllowAnonymous { get; set; } = false;
        public ILoginService LoginService { get; set; }
    }
}
