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
using AvailWebApi;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json.Linq;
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
            var recorder = RecordingHandler.Record(users);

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

            // The blocking path reports it the same way.
            var channels = new AvailClient(new TestLoginService(identity), identity).Channels;
            error = Assert.Throws<AvailWebException>(() => channels.GetClaims(new Channel { Id = Guid.NewGuid() }));

            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
        }

        [Fact]
        public async Task AHubThatFailsToStartIsTriedAgainWithTheUsersToken()
        {
            var identity = await mApi.LoginAsync("radia@example.com");
            var sync = new AvailClient(new TestLoginService(identity), identity).Synchronizations;
            var hubAddress = $"http://127.0.0.1:{AvailWebApiServer.FindFreePort()}/signalr/";

            // A hub that refuses every negotiation, and notes the token each one brings.
            var tokens = new List<string>();
            var hub = new HttpListener();
            hub.Prefixes.Add(hubAddress);
            hub.Start();
            _ = Task.Run(() =>
            {
                while (hub.IsListening)
                {
                    var context = hub.GetContext();
                    tokens.Add(context.Request.Headers["Authorization"]);
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
            });
            var signalr = Configuration.AVAIL_WEB_SIGNALR;
            Configuration.AVAIL_WEB_SIGNALR = hubAddress;
            try
            {
                var sequence = new SynchronizationSequence { Id = Guid.NewGuid() };
                await Assert.ThrowsAnyAsync<Exception>(() => sync.SaveAsync(sequence));
                var firstTries = tokens.Count;
                await Assert.ThrowsAnyAsync<Exception>(() => sync.SaveAsync(sequence));
                Assert.True(tokens.Count > firstTries);
            }
            finally
            {
                Configuration.AVAIL_WEB_SIGNALR = signalr;
                hub.Close();
            }

            Assert.All(tokens, token => Assert.Equal("Bearer " + new LocalCredentials(identity).AccessToken, token));
        }

        [Fact]
        public async Task ConnectorSignInSendsTheLoginAndPasswordEncodedOnce()
        {
            var identity = await mApi.LoginAsync("barbara@example.com");
            var connectorId = Guid.NewGuid();
            mApi.Server.Store.Put(AvailWebApiServer.ConnectorsCollection, connectorId.ToString(), JObject.FromObject(new { id = connectorId, title = "Drive" }));
            var connectors = new AvailClient(new TestLoginService(identity), identity).Connectors;
            var recorder = RecordingHandler.Record(connectors);

            Assert.True(await connectors.AuthorizeConnectorWithCredentialsAsync(connectorId, "ada", "p&ss"));

            Assert.EndsWith("?login=ada&password=p%26ss", Assert.Single(recorder.Requests).RequestUri.Query);
        }

        [Fact]
        public async Task CloudInfoIsAskedOfTheChannelForTheAccount()
        {
            var identity = await mApi.LoginAsync("john@example.com");
            var channels = new AvailClient(new TestLoginService(identity), identity).Channels.V1Channel;
            var recorder = RecordingHandler.Record(channels);
            Guid accountId = Guid.NewGuid(), channelId = Guid.NewGuid();

            await Assert.ThrowsAsync<AvailWebException>(() => channels.GetThumbnailCloudInfoAsync(accountId, channelId));

            Assert.Equal($"/v1/channels/{channelId}/cloudinfo/{accountId}", Assert.Single(recorder.Requests).RequestUri.AbsolutePath);
        }

        [Fact]
        public async Task V2ClientsLeaveTheSharedContextsAddressToTheV1Clients()
        {
            var identity = await mApi.LoginAsync("ken@example.com");
            var client = new AvailClient(new TestLoginService(identity), identity);
            var v1Address = new Uri("http://v1.example/");
            client.RequestContext.BaseAddress = v1Address;

            _ = client.ChannelGroups;
            _ = client.Content.V2Content;

            Assert.Equal(v1Address, client.RequestContext.BaseAddress);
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

            /// <summary>
            /// Puts a recorder in the client's own pipeline, in front of the stand-in.
            /// </summary>
            public static RecordingHandler Record(AvailClientBase client)
            {
                var recorder = new RecordingHandler();
                typeof(AvailClientBase).GetField("_client", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(client, new HttpClient(recorder) { BaseAddress = Configuration.AVAIL_WEB_SERVICE });
                return recorder;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add(request);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
