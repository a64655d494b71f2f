/*
 * Adds no calls of its own; it only binds its HttpClient to the V2 authentication base address.
 */
using Avail.WebAPI.SDK.Clients.Internal;

namespace Avail.WebAPI.SDK.Clients.V2
{
    public class LoginClient : AvailClient
    {
        public LoginClient(RequestContext context)
            : base(new System.Net.Http.HttpClient() {BaseAddress = Configuration.GetV2AuthBaseAddress()}, context)
        {
        }
    }
}
