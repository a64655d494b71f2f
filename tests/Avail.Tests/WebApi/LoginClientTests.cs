using System;
using System.Threading.Tasks;
using Hydrogen.Net.Core.Models;
using Xunit;

namespace Avail.Tests.WebApi
{
    [Collection(WebApiCollection.Name)]
    public class LoginClientTests
    {
        private readonly WebApiFixture mApi;

        public LoginClientTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task LoginReturnsAnIdentityWhoseClaimsLocalCredentialsReads()
        {
            var identity = await mApi.LoginAsync("ada@example.com");

            var credentials = new LocalCredentials(identity);
            Assert.Equal("ada@example.com", credentials.Email);
            Assert.NotEqual(Guid.Empty, credentials.AvailUserId);
            Assert.NotNull(credentials.AccountId);
            Assert.False(string.IsNullOrEmpty(credentials.AccessToken));
            Assert.False(string.IsNullOrEmpty(credentials.RefreshToken));
            Assert.False(credentials.IsAnonymous);
            Assert.False(credentials.IsLicensed);
            Assert.True(credentials.Expiry > DateTime.UtcNow);
        }
    }
}
