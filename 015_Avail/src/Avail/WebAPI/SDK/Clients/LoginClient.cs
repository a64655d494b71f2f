/*
 * Forwards each login-related call unchanged to a V1 login client built from the shared request
 * context. The V2 client is exposed as a property, but none of the methods here use it.
 * GetLoginProvider returns its result directly; every other method returns the V1 client's task
 * without awaiting it.
 */
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class LoginClient : AvailClient
    {
        /// <summary>
        /// Each access constructs a new V1.LoginClient, so each method below works on a fresh
        /// instance that shares only the request context.
        /// </summary>
        public V1.LoginClient V1Login => new V1.LoginClient(_requestContext);
        public V2.LoginClient V2Login=> new V2.LoginClient(_requestContext);

        public LoginClient(RequestContext context) : base(new HttpClient(), context) { }

        /// <summary>
        /// This is the synchronous variant of GetLoginProviderAsync; both take only the email and
        /// forward it to the V1 client.
        /// </summary>
        public Provider GetLoginProvider(string email)
        {
            return V1Login.GetLoginProvider(email);
        }

        public Task<Provider> GetLoginProviderAsync(string email, CancellationToken ct = new CancellationToken())
        {
            return V1Login.GetLoginProviderAsync(email, ct);
        }

        public Task<ClaimsIdentity> LoginAsync(LoginDTO dto, CancellationToken ct = new CancellationToken())
        {
            return V1Login.LoginAsync(dto, ct);
        }

        public Task<ClaimsIdentity> ActiveDirectoryLoginAsync(SSOLoginDTO dto, CancellationToken ct = new CancellationToken())
        {
            return V1Login.ActiveDirectoryLoginAsync(dto, ct);
        }

        public Task<ClaimsIdentity> SsoRefreshLoginAsync(SSOLoginDTO dto, CancellationToken ct = new CancellationToken())
        {
            return V1Login.SsoRefreshLoginAsync(dto, ct);
        }

        public Task<ClaimsIdentity> RefreshLoginAsync(RefreshLoginDTO dto, CancellationToken ct = new CancellationToken())
        {
            return V1Login.RefreshLoginAsync(dto, ct);
        }

        public Task<ClaimsIdentity> PostLoginAsync(SSOLoginDTO dto, CancellationToken ct = new CancellationToken())
        {
            return V1Login.PostLoginAsync(dto, ct);
        }

        public Task<ClaimsIdentity> RefreshAnonymousLoginAsync(LoginDTO dto, CancellationToken ct = new CancellationToken())
        {
            return V1Login.RefreshAnonymousLoginAsync(dto, ct);
        }
    }
}
