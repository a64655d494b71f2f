using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Avail.WebAPI.SDK;
using Avail.WebAPI.SDK.Clients;
using Avail.WebAPI.SDK.Exceptions;
using Hydrogen.Net.Core.Models;
using Xunit;

namespace Avail.Tests.WebApi
{
    [Collection(WebApiCollection.Name)]
    public class ClientRequestTests
    {
        private readonly WebApiFixture mApi;

        public ClientRequestTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task RequestCarriesTheBearerTokenAndVersionRoute()
        {
            var identity = await mApi.LoginAsync("grace@example.com");
            var credentials = new LocalCredentials(identity);
            var users = new AvailClient(new TestLoginService(identity), identity).Users;

            // The stand-in takes the version segment off without a trace, so the request is
            // watched on its way out of the client's own pipeline.
            var recorder = new RecordingHandler();
            typeof(AvailClientBase).GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(users, new HttpClient(recorder) { BaseAddress = Configuration.AVAIL_WEB_SERVICE });

            var user = await users.GetUser(credentials.AvailUserId);

            Assert.Equal("grace@example.com", user.Email);
            var request = Assert.Single(recorder.Requests);
            Assert.Equal("Bearer", request.Headers.Authorization.Scheme);
            Assert.Equal(credentials.AccessToken, request.Headers.Authorization.Parameter);
            Assert.Equal("/v1/users/" + credentials.AvailUserId, request.RequestUri.AbsolutePath);
        }

        [Fact]
        public async Task UnauthorizedTriggersOneRefreshAndRetry()
        {
            var identity = await ExpiredLoginAsync("alan@example.com");
            var credentials = new LocalCredentials(identity);
            var loginService = new TestLoginService(identity);

            var user = await new AvailClient(loginService, identity).Users.GetUser(credentials.AvailUserId);

            Assert.Equal(1, loginService.Refreshes);
            Assert.Equal("alan@example.com", user.Email);
        }

        [Fact]
        public async Task ErrorStatusBecomesAvailWebExceptionWithItsStatus()
        {
            var identity = await mApi.LoginAsync("edsger@example.com");
            var users = new AvailClient(new TestLoginService(identity), identity).Users;

            var error = await Assert.ThrowsAsync<AvailWebException>(() => users.GetUser(Guid.NewGuid()));

            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
        }

        /// <summary>
        /// A login whose access token is already past its exp, so the stand-in answers 401.
        /// </summary>
        private async Task<System.Security.Claims.ClaimsIdentity> ExpiredLoginAsync(string email)
        {
            var lifetime = mApi.Server.TokenLifetime;
            mApi.Server.TokenLifetime = TimeSpan.Zero;
            try
            {
                return await mApi.LoginAsync(email);
            }
            finally
            {
                mApi.Server.TokenLifetime = lifetime;
            }
        }

        private sealed class RecordingHandler : DelegatingHandler
        {
            public RecordingHandler() : base(new HttpClientHandler())
            {
            }

            public List<HttpRequestMessage> Requests { get; } = new List<HttpRequestMessage>();

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add(request);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
