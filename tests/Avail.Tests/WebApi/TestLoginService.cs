using System.Security.Claims;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Models;
using IdentityModel.OidcClient.Browser;

namespace Avail.Tests.WebApi
{
    /// <summary>
    /// A login service for the client tests: it reports the token valid and renews it through the
    /// real LoginClient's refresh call, counting the renewals.
    /// </summary>
    internal sealed class TestLoginService : ILoginService
    {
        private LocalCredentials _credentials;

        public TestLoginService(ClaimsIdentity identity = null)
        {
            _credentials = identity == null ? null : new LocalCredentials(identity);
        }

        public int Refreshes { get; private set; }

        public bool CanLogout => true;

        public bool HasOwnLogin => true;

        public Task<ICallStatus> LoginAsync(IBrowser browser)
        {
            throw new System.NotSupportedException();
        }

        public Task LogoutAsync(IBrowser browser)
        {
            throw new System.NotSupportedException();
        }

        public Task<ICallStatus> RefreshAsync()
        {
            throw new System.NotSupportedException();
        }

        public async Task<string> RefreshLoginAsync()
        {
            var dto = new RefreshLoginDTO { AvailUserId = _credentials.AvailUserId, RefreshToken = _credentials.RefreshToken };
            var identity = await new AvailClient(this).Login.RefreshLoginAsync(dto);

            Refreshes++;
            _credentials = new LocalCredentials(identity);
            return _credentials.AccessToken;
        }

        public bool ValidateAccessToken()
        {
            return true;
        }
    }
}
