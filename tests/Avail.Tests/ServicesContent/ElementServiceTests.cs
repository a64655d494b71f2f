using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AvailWebApi;
using AVAIL.Elements.Implementations;
using AVAIL.Elements.Models;
using Hydrogen.Net.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Avail.Tests.ServicesContent
{
    /// <summary>
    /// Element sync from the plug-in: projects written through AVAIL.Elements are read by the real
    /// ElementService and sent with the real ElementClient to the stand-in web API.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class ElementServiceTests
    {
        private readonly WebApiFixture mApi;

        public ElementServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        [Fact]
        public async Task ProjectsFromThePluginReachTheElementClient()
        {
            var storage = new BinaryFileStorageConfiguration { BasePath = Path.Combine(Path.GetTempPath(), "avail-elements-" + Guid.NewGuid().ToString("N")), Capacty = 10, NotificationTime = 100 };
            var project = new Project { Id = Guid.NewGuid(), Name = "Tower", FilePath = "/projects/Tower.rvt" };
            var user = await SignedInUser.SignInAsync(mApi, "elements@example.com");

            using (var plugin = new ElementCommunicator(new BinaryFileStorage(storage)))
            {
                var elements = new ElementService(user.LoginService, new ElementCommunicator(new BinaryFileStorage(storage)));
                try
                {
                    // As the plug-in's RevitDocumentClient sends a project.
                    await plugin.Send(new PluginProject { PluginId = Guid.NewGuid(), Version = "Revit2024" }, project,
                        new[] { new Element { Id = "f1", Name = "Door", Entity = "Family" }, new Element { Id = "t1", ParentId = "f1", Name = "900 x 2100", Entity = "FamilySymbol" } },
                        new[] { new ElementInstance { UniqueId = "i1", ParentId = "f1", Name = "900 x 2100", Level = "L1" } });

                    elements.Start();

                    var stored = await Eventually(() => mApi.Server.Store.All(AvailWebApiServer.ProjectsCollection).SingleOrDefault(p => (string)p["ExternalId"] == project.Id.ToString()));
                    var projectId = (string)stored["Id"];
                    var instances = await Eventually(() => mApi.Server.Store.Get(AvailWebApiServer.ProjectInstancesCollection, projectId));
                    Assert.Equal("Revit2024", (string)stored["Application"]);
                    Assert.Equal("Tower", (string)stored["Name"]);
                    Assert.Equal(new[] { "Door", "900 x 2100" }, mApi.Server.Store.Get(AvailWebApiServer.ProjectElementsCollection, projectId)["Elements"].Select(e => (string)e["Name"]));
                    Assert.Equal("L1", (string)instances["Instances"].Single()["Level"]);
                }
                finally
                {
                    elements.Stop();
                }
            }
            Directory.Delete(storage.BasePath, true);
        }

        /// <summary>
        /// The sync runs on the communicator's own thread: waits (20 s at most) for what it stores.
        /// </summary>
        private static async Task<JObject> Eventually(Func<JObject> read)
        {
            for (var i = 0; i < 200 && read() == null; i++)
            {
                await Task.Delay(100);
            }
            return Assert.IsType<JObject>(read());
        }
    }
}
