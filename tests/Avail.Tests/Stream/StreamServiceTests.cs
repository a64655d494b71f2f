using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Claims;
using System.Threading.Tasks;
using Avail.Stream;
using Avail.Stream.Infrastructure.Configuration;
using Avail.Tests.WebApi;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using Xunit;

namespace Avail.Tests.Stream
{
    /// <summary>
    /// The stream jobs through StreamService -> StreamClient against the web API stand-in.
    /// Registering this machine reads and writes the "stream" config section, so it runs in an
    /// application domain whose config file holds that section.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class StreamServiceTests : IDisposable
    {
        private readonly WebApiFixture mApi;
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public StreamServiceTests(WebApiFixture api)
        {
            mApi = api;
            Directory.CreateDirectory(mFolder);
        }

        public void Dispose()
        {
            Directory.Delete(mFolder, true);
        }

        [Fact]
        public async Task RegistersThisMachineThenSavesPatchesListsAndDeletesADefinition()
        {
            var identity = await mApi.LoginAsync("stream.admin@example.com");
            var registration = RegisterInOwnDomain(identity);

            // The second registration reuses the id the first one stored in the config section.
            Assert.NotEqual(Guid.Empty, registration.FirstId);
            Assert.Equal(registration.FirstId, registration.SecondId);

            var service = NewService(identity);
            var server = (StreamServer)(await service.GetServersAsync()).Single();
            Assert.Equal(registration.FirstId, server.Id);
            Assert.Equal(IPGlobalProperties.GetIPGlobalProperties().HostName, server.DisplayName);
            Assert.False(server.HasWarning);

            var saved = service.Save(new StreamDefinition
            {
                Name = "Families",
                StreamServer = server,
                ExclusionFilterGroups = null,
                Directories = { new StreamDefinitionDirectory(@"\\fs01\families", true) }
            });

            Assert.NotEqual(Guid.Empty, saved.Id);
            Assert.Equal("stream.admin@example.com", saved.Author.Email);
            Assert.Empty(saved.ExclusionFilterGroups);
            Assert.Equal(@"\\fs01\families", saved.Directories.Single().ResolvedPath);

            await service.PatchStreamDefinitionAsync(saved, new StreamDefinitionPatchRequest(StreamDefinitionRescanState.Complete));

            var listed = (await service.GetAsync(server)).Single();
            Assert.Equal(saved.Id, listed.Id);
            Assert.Equal("Complete", listed.RescanState);
            Assert.Same(server, listed.StreamServer);
            Assert.Empty(service.Get(server, isPaused: true));

            await service.DeleteStreamDefinitionAsync(listed);

            Assert.Empty(await service.GetAsync(server));
        }

        [Fact]
        public async Task SavesListsAndDeletesGlobalFilters()
        {
            var identity = await mApi.LoginAsync("stream.filters@example.com");
            var accountId = new LocalCredentials(identity).AccountId.Value;
            var service = NewService(identity);
            var filter = new GlobalExclusionFilter { Description = "No backups" };

            service.SaveGlobalFilter(accountId, filter);

            var listed = service.GetGlobalFilters(accountId).Single();
            Assert.Equal(filter.FilterId, listed.FilterId);
            Assert.Equal("No backups", listed.Description);

            service.DeleteGlobalFilter(accountId, filter.FilterId);

            Assert.Empty(service.GetGlobalFilters(accountId));
        }

        private static StreamService NewService(ClaimsIdentity identity)
        {
            ApplicationContext.LocalCredentials = new LocalCredentials(identity);
            return new StreamService(new TestLoginService(identity));
        }

        private Registration RegisterInOwnDomain(ClaimsIdentity identity)
        {
            // No server id stored yet. The empty id is written out because Mono, unlike the .NET
            // Framework, gives an absent Guid attribute no default value.
            var domain = ConfiguredDomain.Create("stream", Path.Combine(mFolder, "stream.config"),
                "<configuration><configSections>" +
                $"<section name=\"stream\" type=\"{typeof(StreamConfigurationSectionHandler).AssemblyQualifiedName}\" />" +
                "</configSections>" +
                $"<stream username=\"stream.admin@example.com\" password=\"secret\" serverId=\"{Guid.Empty}\" />" +
                "</configuration>");
            try
            {
                var registrar = domain.CreateInstance<Registrar>();
                return registrar.RegisterTwice(
                    mApi.Server.BaseAddress.ToString(),
                    identity.Claims.Select(c => c.Type).ToArray(),
                    identity.Claims.Select(c => c.Value).ToArray());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Serializable]
        public class Registration
        {
            public Guid FirstId;
            public Guid SecondId;
        }

        /// <summary>
        /// Registers this machine twice through StreamService inside the test's application domain
        /// and reads the id the config section holds after each.
        /// </summary>
        public class Registrar : MarshalByRefObject
        {
            public Registration RegisterTwice(string baseAddress, string[] claimTypes, string[] claimValues)
            {
                Avail.WebAPI.SDK.Configuration.AVAIL_WEB_SERVICE = new Uri(baseAddress);
                var identity = new ClaimsIdentity(claimTypes.Select((type, i) => new Claim(type, claimValues[i])), "Test");
                var service = NewService(identity);

                var registration = new Registration();
                Register(service);
                registration.FirstId = StreamConfigurationSectionHandler.Instance.ServerId;
                Register(service);
                registration.SecondId = StreamConfigurationSectionHandler.Instance.ServerId;
                return registration;
            }

            private static void Register(StreamService service)
            {
                try
                {
                    service.GetStreamServer();
                }
                catch (MissingMethodException) when (Type.GetType("Mono.Runtime") != null)
                {
                    // Mono writes a config section back only through a public constructor, which
                    // this section does not have (the .NET Framework also uses a private one). The
                    // id is in the section in memory before the write.
                }
            }
        }
    }
}
