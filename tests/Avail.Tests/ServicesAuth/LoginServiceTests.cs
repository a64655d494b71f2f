using System;
using System.IO;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using Avail.Tests.WebApi;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    /// <summary>
    /// Log in, persistent login and the expired token, through the real LoginService against the
    /// web API stand-in.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class LoginServiceTests : IDisposable
    {
        private readonly WebApiFixture mApi;
        private readonly string mStoredLogin = Path.Combine(Path.GetTempPath(), "avail-login-" + Guid.NewGuid().ToString("N"), "login.dat");

        public LoginServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task PersistentLoginSignsInAgainFromTheStoredLogin()
        {
            // A renewed login that persists is stored; a later run signs in from it.
            ApplicationContext.LocalCredentials = new LocalCredentials(await mApi.LoginAsync("hedy@example.com"));
            await new LoginService(mStoredLogin).RefreshLoginAsync();
            ApplicationContext.LocalCredentials = new LocalCredentials();

            var loginService = new LoginService(mStoredLogin);
            var status = await loginService.RefreshAsync();

            Assert.True(status.Success);
            Assert.Equal("hedy@example.com", ApplicationContext.LocalCredentials.Email);
            Assert.True(loginService.HasOwnLogin);
            Assert.True(loginService.CanLogout);
            Assert.True(loginService.ValidateAccessToken());
        }

        [Fact]
        public async Task PersistentLoginWithoutAStoredLoginFailsWithoutAnErrorAlert()
        {
            ApplicationContext.LocalCredentials = new LocalCredentials();

            var status = await new LoginService(mStoredLogin).RefreshAsync();

            Assert.False(status.Success);
            Assert.Equal(AvailErrorCodes.UserCancelled, status.ErrorCode);
        }

        [Fact]
        public async Task ExpiredTokenIsRenewedBeforeTheRequestGoesOut()
        {
            var lifetime = mApi.Server.TokenLifetime;
            mApi.Server.TokenLifetime = TimeSpan.Zero;
            LocalCredentials expired;
            try
            {
                expired = new LocalCredentials(await mApi.LoginAsync("barbara@example.com"));
            }
            finally
            {
                mApi.Server.TokenLifetime = lifetime;
            }
            ApplicationContext.LocalCredentials = expired;
            var loginService = new LoginService(mStoredLogin);
            Assert.False(loginService.ValidateAccessToken());

            var user = await new AvailClient(loginService, expired.ClaimsIdentity).Users.GetUser(expired.AvailUserId);

            Assert.Equal("barbara@example.com", user.Email);
            Assert.NotEqual(expired.AccessToken, ApplicationContext.LocalCredentials.AccessToken);
            Assert.True(loginService.ValidateAccessToken());
        }

        public void Dispose()
        {
            ApplicationContext.LocalCredentials = new LocalCredentials();
            var folder = Path.GetDirectoryName(mStoredLogin);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
