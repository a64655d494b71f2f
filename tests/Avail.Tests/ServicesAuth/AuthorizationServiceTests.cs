using System;
using System.Security.Claims;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.Tests.WebApi;
using Hydrogen.Net.Core.Authorization;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Avail.Tests.ServicesAuth
{
    /// <summary>
    /// The local rules that gate jobs, and the claims loaded from the web API stand-in.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class AuthorizationServiceTests : IDisposable
    {
        private readonly WebApiFixture mApi;
        private readonly AuthorizationService mAuthorization;

        public AuthorizationServiceTests(WebApiFixture api)
        {
            mApi = api;
            mAuthorization = new AuthorizationService(new LoginService(Path()), new ErrorCodeMapService());
        }

        [Fact]
        public async Task UnlicensedUserIsRefusedTheApplicationWithThePlanPrompt()
        {
            // The stand-in's sign-in never carries a licence.
            var credentials = new LocalCredentials(await mApi.LoginAsync("ida@example.com"));

            var result = await mAuthorization.AuthorizeAsync(AuthorizeActivities.Login, new UseApplicationAuthArgs { Credentials = credentials });

            Assert.False(result.Result);
            Assert.Equal(AlertTypes.PlanExpired, result.AlertType);
            Assert.Equal(AvailErrorCodes.PlanNotGoodStanding, result.ErrorCode);
            Assert.Equal("Plan not good standing", result.Message);
        }

        [Fact]
        public void AnonymousUserIsAskedToCreateAnAccountBeforeCreatingAChannel()
        {
            var anonymous = new LocalCredentials(new ClaimsIdentity(new[] { new Claim("IsAnonymous", "True") }));

            var result = mAuthorization.Authorize(AuthorizeActivities.CreateChannel, new CreateChannelAuthArgs { Credentials = anonymous });

            Assert.False(result.Result);
            Assert.Equal(AlertTypes.CreateAnAccount, result.AlertType);
            Assert.Equal(AvailErrorCodes.CannotCreateChannelIfAnonynmous, result.ErrorCode);
        }

        [Fact]
        public async Task LoadClaimsPutsTheUsersClaimsOnTheChannel()
        {
            var credentials = (await SignedInUser.SignInAsync(mApi, "katherine@example.com")).Credentials;
            var channel = new Channel { Id = Guid.NewGuid(), Name = "Claims test channel" };
            mApi.Server.Store.Put("channels", channel.Id.ToString(), new JObject
            {
                ["Id"] = channel.Id.ToString(),
                ["Name"] = channel.Name,
                ["Claims"] = new JArray(new JObject { ["Type"] = "Channel.Edit", ["Value"] = "True" })
            });

            var result = await mAuthorization.AuthorizeAsync(AuthorizeActivities.LoadClaims, new LoadClaimsAuthArgs { Credentials = credentials, TargetChannel = channel });

            Assert.True(result.Result);
            Assert.True(channel.IsClaimsIdentitySet);
            Assert.Equal("True", channel["Channel.Edit"]);
        }

        public void Dispose()
        {
            ApplicationContext.LocalCredentials = new LocalCredentials();
        }

        private static string Path()
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "avail-login-" + Guid.NewGuid().ToString("N"), "login.dat");
        }
    }
}
