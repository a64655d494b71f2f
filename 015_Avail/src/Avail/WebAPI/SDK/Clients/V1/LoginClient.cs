/*
 * Calls the authentication endpoints. Each method builds a V1HttpRequest with a LoginPaths route
 * and passes it to an inherited request helper. Every request in this class sets ValidateToken to
 * false. The login methods post a DTO and return the ClaimsIdentity read from the response, while
 * the login provider lookup comes in both a blocking and an async form.
 */
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Avail.WebAPI.SDK.Clients.Internal;
using Common.Logging;
using Hydrogen.Net.Core.Models;

namespace Avail.WebAPI.SDK.Clients.V1
{
	public class LoginClient : AvailClient
	{
		public LoginClient(RequestContext context) : base(new System.Net.Http.HttpClient(), context)
		{ }

		/// <summary>
		/// This blocking form calls the inherited synchronous Get, so the calling thread waits for
		/// the response. It uses the same route as GetLoginProviderAsync.
		/// </summary>
		public Provider GetLoginProvider(string email)
		{
			var request = new V1HttpRequest
			{
				Uri = LoginPaths.AuthenticateGetLoginProviderPath(email),
				ValidateToken = false
			};

			return Get<Provider>(request);
		}

		public async Task<Provider> GetLoginProviderAsync(string email, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = LoginPaths.AuthenticateGetLoginProviderPath(email),
				ValidateToken = false
			};

			return await GetAsync<Provider>(request, ct);
		}

		public async Task<ClaimsIdentity> LoginAsync(LoginDTO dto, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = LoginPaths.AuthenticatePath(),
				Payload = dto,
				ValidateToken = false
			};

			return await PostAsync<ClaimsIdentity>(request, ct);
		}

		/// <summary>
		/// ActiveDirectoryLoginAsync, SsoRefreshLoginAsync and PostLoginAsync all send an
		/// SSOLoginDTO and differ only in the LoginPaths route they post to.
		/// </summary>
		public async Task<ClaimsIdentity> ActiveDirectoryLoginAsync(SSOLoginDTO dto, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = LoginPaths.AuthenticateSSOPath(),
				Payload = dto,
				ValidateToken = false
			};

			return await PostAsync<ClaimsIdentity>(request, ct);
		}

		public async Task<ClaimsIdentity> SsoRefreshLoginAsync(SSOLoginDTO dto, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = LoginPaths.SSORefreshPath(),
				Payload = dto,
				ValidateToken = false
			};

			return await PostAsync<ClaimsIdentity>(request, ct);
		}

		public async Task<ClaimsIdentity> RefreshLoginAsync(RefreshLoginDTO dto, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = LoginPaths.RefreshPath(),
				Payload = dto,
				ValidateToken = false
			};

			return await PostAsync<ClaimsIdentity>(request, ct);
		}

		public async Task<ClaimsIdentity> PostLoginAsync(SSOLoginDTO dto, CancellationToken ct = default)
		{
			var request = new V1HttpRequest
			{
				Uri = LoginPaths.PostPath(),
				Payload = dto,
				ValidateToken = false
			};

			return await PostAsync<ClaimsIdentity>(request, ct);
		}

		/// <summary>
		/// Has no route of its own: it reuses LoginAsync, so an anonymous refresh is the same
		/// authenticate post made with the given LoginDTO.
		/// </summary>
		public async Task<ClaimsIdentity> RefreshAnonymousLoginAsync(LoginDTO dto, CancellationToken ct = default)
		{
			return await LoginAsync(dto, ct);
		}
	}
}
