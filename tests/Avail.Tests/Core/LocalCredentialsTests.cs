using System;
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
        public void TheAuthorityTokensExpiryWins()
        {
            var accessExpiry = new DateTimeOffset(2031, 5, 6, 7, 8, 9, TimeSpan.Zero);
            var authorityExpiry = accessExpiry.AddHours(1);
            var identity = new ClaimsIdentity(new[]
            {
                new Claim("AccessToken", Jwt(accessExpiry.ToUnixTimeSeconds())),
                new Claim("AuthorityAccessToken", Jwt(authorityExpiry.ToUnixTimeSeconds())),
                new Claim("AuthorityRefreshToken", "refresh")
            }, "Bearer");

            Assert.Equal(authorityExpiry.UtcDateTime, new LocalCredentials(identity).Expiry);
        }
    }
}
