using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using Avail.Tests.WebApi;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using IdentityModel.OidcClient.Browser;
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
        public void LogInThroughTheSignInPageAndLogOut()
        {
            // LoginService reads the client id and redirect URI from the app settings, so it runs in
            // a domain of its own; the browser stops at the redirect URI without opening it.
            var folder = Path.GetDirectoryName(mStoredLogin);
            Directory.CreateDirectory(folder);
            var domain = ConfiguredDomain.WithAppSettings("login", folder,
                ("AuthClientId", "avail.desktop"), ("AuthRedirectUri", new Uri(mApi.Server.BaseAddress, "signin-callback").ToString()));
            try
            {
                var session = domain.CreateInstance<BrowserSession>().LogInAndOut(mApi.Server.BaseAddress.ToString(), "grace.hopper@example.com", mStoredLogin);

                Assert.True(session.LoggedIn, session.Message);
                Assert.Equal("grace.hopper@example.com", session.Email);
                Assert.False(session.IsLicensed);
                Assert.True(session.CouldLogOut);
                Assert.False(session.CanLogOutAfterwards);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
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

        [Serializable]
        public class Session
        {
            public bool LoggedIn;
            public string Message;
            public string Email;
            public bool IsLicensed;
            public bool CouldLogOut;
            public bool CanLogOutAfterwards;
        }

        /// <summary>
        /// Logs in and out through LoginService with a browser that posts the email on the sign-in
        /// page, inside the test's application domain.
        /// </summary>
        public class BrowserSession : MarshalByRefObject
        {
            public Session LogInAndOut(string baseAddress, string email, string storedLogin)
            {
                WebApiFixture.PointTheSdkAt(new Uri(baseAddress));
                var loginService = new LoginService(storedLogin);

                var status = loginService.LoginAsync(new EmailBrowser(email)).GetAwaiter().GetResult();
                var session = new Session
                {
                    LoggedIn = status.Success,
                    Message = status.Message,
                    Email = ApplicationContext.LocalCredentials.Email,
                    IsLicensed = ApplicationContext.LocalCredentials.IsLicensed,
                    CouldLogOut = loginService.CanLogout
                };

                loginService.LogoutAsync(new EmailBrowser(null)).GetAwaiter().GetResult();
                session.CanLogOutAfterwards = loginService.CanLogout;
                return session;
            }
        }

        /// <summary>
        /// Opens the start URL, posts the email when it shows the sign-in page, and ends at the
        /// redirect it is sent to.
        /// </summary>
        private sealed class EmailBrowser : IBrowser
        {
            private readonly string _email;

            public EmailBrowser(string email)
            {
                _email = email;
            }

            public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    var response = await client.GetAsync(options.StartUrl, cancellationToken);
                    if (response.StatusCode == HttpStatusCode.OK && _email != null)
                    {
                        var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "email", _email } });
                        response = await client.PostAsync(options.StartUrl, form, cancellationToken);
                    }

                    var location = response.Headers.Location?.ToString();
                    return location != null && location.StartsWith(options.EndUrl)
                        ? new BrowserResult { ResultType = BrowserResultType.Success, Response = location }
                        : new BrowserResult { ResultType = BrowserResultType.HttpError, Error = response.StatusCode.ToString() };
                }
            }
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
