using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using Avail.WebAPI.SDK;
using Avail.WebAPI.SDK.Clients;
using AvailWebApi;
using Hydrogen.Net.Core.Converters;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;
using Xunit;

namespace Avail.Tests.WebApi
{
    /// <summary>
    /// Starts the stand-in web API (stubs/AvailWebApi) in-process at a free loopback port and points
    /// the SDK's public base addresses at it, so no test reaches the host the SDK names.
    /// </summary>
    public sealed class WebApiFixture : IDisposable
    {
        public WebApiFixture()
        {
            Server = AvailWebApiServer.Start(0);
            PointTheSdkAt(Server.BaseAddress);
        }

        public AvailWebApiServer Server { get; }

        /// <summary>
        /// Points the SDK's base addresses at the server (in the calling application domain).
        /// </summary>
        public static void PointTheSdkAt(Uri baseAddress)
        {
            Configuration.AVAIL_WEB_SERVICE = baseAddress;
            Configuration.AVAIL_V2_WEB_SERVICE = baseAddress;
            Configuration.AVAIL_LOCAL_V2_WEB_SERVICE = baseAddress;
            Configuration.AVAIL_V2_AUTH_SERVICE = baseAddress;
            Configuration.AVAIL_LOCAL_V2_AUTH_SERVICE = baseAddress;
            Configuration.AVAIL_WEB_SIGNALR = new Uri(baseAddress, "signalr").ToString();

            // The desktop's start sets these converters before any client runs; a login reply is a
            // ClaimsIdentity only through them.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Converters = new List<JsonConverter> { new ClaimsIdentityConverter(), new ClaimConverter() }
            };
        }

        /// <summary>
        /// Signs in through the real LoginClient.
        /// </summary>
        public Task<ClaimsIdentity> LoginAsync(string email)
        {
            var dto = new LoginDTO
            {
                InstanceId = Guid.NewGuid(),
                Credentials = new Credentials { email = email, password = "secret" }
            };

            return new AvailClient(new TestLoginService()).Login.LoginAsync(dto);
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class WebApiCollection : ICollectionFixture<WebApiFixture>
    {
        public const string Name = "WebApi";
    }
}
