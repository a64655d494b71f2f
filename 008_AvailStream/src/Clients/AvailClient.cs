/*
 * Wraps the SDK client base and adds a Stream property that issues the stream API calls. Each
 * constructor passes its arguments to the base first and then builds Stream from the base's
 * RequestContext, so stream requests share that context.
 */
using System.Net.Http;
using System.Security.Claims;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;

namespace Avail.Stream.Clients
{
    public class AvailClient : WebAPI.SDK.Clients.AvailClientBase
    {
        public StreamClient Stream { get; set; }

        public AvailClient(ILoginService loginService) : base(loginService)
        {
            Stream = new StreamClient(RequestContext);
        }

        public AvailClient(ILoginService loginService, ClaimsIdentity claimsIdentity, bool allowAnonymous = false) : base(loginService, claimsIdentity, allowAnonymous)
        {
            Stream = new StreamClient(RequestContext);
        }

        /// <summary>
        /// Lets a caller supply its own HttpClient and RequestContext instead of logging in through
        /// an ILoginService.
        /// </summary>
        protected AvailClient(HttpClient client, RequestContext requestContext) : base(client, requestContext)
        {
            Stream = new StreamClient(RequestContext);
        }
    }
}
