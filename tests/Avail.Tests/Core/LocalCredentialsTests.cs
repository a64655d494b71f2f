using System;
using System.Linq;
using System.Security.Claims;
using Hydrogen.Net.Core.Extensions;
using Hydrogen.Net.Core.Models;
using Xunit;

namespace Avail.Tests.Core
{
    public class LocalCredentialsTests
    {
        /// <summary>
        /// An unsigned JWT whose payload holds only the given exp (seconds since 1970, UTC).
        /// </summary>
        private static string Jwt(long exp)
        {
            return "{\"alg\":\"none\",\"typ\":\"JWT\"}".Base64UrlEncode() + "." + ("{\"exp\":" + exp + "}").Base64UrlEncode() + ".";
        }

        [Fact]
        public void ReadsClaimsAndTokenExpiryFromTheIdentity()
        {
            var userId = Guid.NewGuid();
            var planId = Guid.NewGuid();
            var groupId = Guid.NewGuid();
            var accessExpiry = new DateTimeOffset(2031, 5, 6, 7, 8, 9, TimeSpan.Zero);
            var authorityExpiry = accessExpiry.AddHours(1);
            var identity = new ClaimsIdentity(new[]
            {
                new Claim("AccessToken", Jwt(accessExpiry.ToUnixTimeSeconds())),
                new Claim("AuthorityAccessToken", Jwt(authorityExpiry.ToUnixTimeSeconds())),
                new Claim("AuthorityRefreshToken", "refresh"),
                new Claim("AvailId", userId.ToString()),
                new Claim("PlanId", planId.ToString()),
                new Claim("Email", "ada@example.com"),
                new Claim("IsAnonymous", "False"),
                new Claim("IsLicensed", "True"),
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname", "Ada"),
                new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname", "Lovelace"),
                new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid", groupId.ToString())
            }, "Bearer");

            var credentials = new LocalCredentials(identity);

            Assert.Equal(userId, credentials.AvailUserId);
            Assert.Equal(userId.ToString(), credentials.Name);
            Assert.Equal(planId, credentials.AccountId);
            Assert.Equal("ada@example.com", credentials.Email);
            Assert.Equal("Ada Lovelace", credentials.DisplayName);
            Assert.Equal(new[] { groupId }, credentials.GroupIds.ToArray());
            Assert.True(credentials.IsLicensed);
            Assert.True(credentials.IsAuthenticated);
            Assert.Equal("refresh", credentials["AuthorityRefreshToken"]);
            // The authority token's exp wins over the access token's.
            Assert.Equal(authorityExpiry.UtcDateTime, credentials.Expiry);

            // Without the authority token the access token gives the expiry; an anonymous
            // identity is not authenticated and keeps no expiry.
            identity.RemoveClaim(identity.FindFirst("AuthorityAccessToken"));
            Assert.Equal(accessExpiry.UtcDateTime, new LocalCredentials(identity).Expiry);
            var anonymous = new LocalCredentials(new ClaimsIdentity(new[] { new Claim("IsAnonymous", "True") }));
            Assert.False(anonymous.IsAuthenticated);
            Assert.Null(anonymous.AccountId);
            Assert.Equal(DateTime.MinValue, anonymous.Expiry);
        }
    }
}
