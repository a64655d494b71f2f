using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Avail.Tests.WebApi;
using AVAIL.Elements.Implementations;
using AVAIL.Elements.Models;
using Hydrogen.Net.Services;
using Newtonsoft.Json.Linq;
using Xunit;
using Configuration = Avail.WebAPI.SDK.Configuration;

namespace Avail.Tests.ServicesContent
{
    /// <summary>
    /// Element sync from the plug-in: projects written through AVAIL.Elements are read by the real
    /// ElementService and sent with the real ElementClient. The stand-in web API has no project
    /// routes, so a small recording listener on the loopback answers them here.
    /// </summary>
    [Collection(WebApiCollection.Name)]
    public class ElementServiceTests
    {
        private readonly WebApiFixture mApi;

        public ElementServiceTests(WebApiFixture api)
        {
            mApi = api;
        }

        /// <summary>
        /// Answers the element routes (projects, their elements and instances) from memory and
        /// keeps what was put.
        /// </summary>
        private sealed class ProjectsApi : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();

            public ProjectsApi()
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();

                BaseAddress = new Uri($"http://127.0.0.1:{port}/");
                _listener.Prefixes.Add(BaseAddress.ToString());
                _listener.Start();
                Task.Run(ListenAsync);
            }

            public Uri BaseAddress { get; }

            public ConcurrentDictionary<string, JObject> Projects { get; } = new ConcurrentDictionary<string, JObject>();

            public ConcurrentDictionary<string, JObject> Puts { get; } = new ConcurrentDictionary<string, JObject>();

            public TaskCompletionSource<string> InstancesPut { get; } = new TaskCompletionSource<string>();

            private async Task ListenAsync()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await _listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    var request = context.Request;
                    var body = new StreamReader(request.InputStream).ReadToEnd();
                    var segments = request.Url.AbsolutePath.Trim('/').Split('/').Skip(1).ToArray(); // version first
                    JToken answer;
                    if (request.HttpMethod == "GET" && segments.Length == 1)
                    {
                        var matching = Projects.Values.Where(p => (string)p["ExternalId"] == request.QueryString["externalId"] && (string)p["Application"] == request.QueryString["application"]);
                        answer = new JObject { ["Value"] = new JArray(matching) };
                    }
                    else if (request.HttpMethod == "POST" && segments.Length == 1)
                    {
                        var project = JObject.Parse(body);
                        project["Id"] = Guid.NewGuid().ToString();
                        Projects[(string)project["Id"]] = project;
                        answer = project;
                    }
                    else
                    {
                        var put = JObject.Parse(body);
                        Puts[segments[1] + "/" + segments[2]] = put;
                        answer = put;
                        if (segments[2] == "instances")
                            InstancesPut.TrySetResult(segments[1]);
                    }

                    var bytes = Encoding.UTF8.GetBytes(answer.ToString());
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                _listener.Stop();
                _listener.Close();
            }
        }

        [Fact]
        public async Task ProjectsFromThePluginReachTheElementClient()
        {
            var storage = new BinaryFileStorageConfiguration { BasePath = Path.Combine(Path.GetTempPath(), "avail-elements-" + Guid.NewGuid().ToString("N")), Capacty = 10, NotificationTime = 100 };
            var project = new Project { Id = Guid.NewGuid(), Name = "Tower", FilePath = "/projects/Tower.rvt" };
            var v2 = Configuration.AVAIL_V2_WEB_SERVICE;
            var user = await ContentTestUser.SignInAsync(mApi, "elements@example.com");

            using (var api = new ProjectsApi())
            using (var plugin = new ElementCommunicator(new BinaryFileStorage(storage)))
            {
                Configuration.AVAIL_V2_WEB_SERVICE = api.BaseAddress;
                var elements = new ElementService(user.LoginService, new ElementCommunicator(new BinaryFileStorage(storage)));
                try
                {
                    // As the plug-in's RevitDocumentClient sends a project.
                    await plugin.Send(new PluginProject { PluginId = Guid.NewGuid(), Version = "Revit2024" }, project,
                        new[] { new Element { Id = "f1", Name = "Door", Entity = "Family" }, new Element { Id = "t1", ParentId = "f1", Name = "900 x 2100", Entity = "FamilySymbol" } },
                        new[] { new ElementInstance { UniqueId = "i1", ParentId = "f1", Name = "900 x 2100", Level = "L1" } });

                    elements.Start();

                    Assert.Same(api.InstancesPut.Task, await Task.WhenAny(api.InstancesPut.Task, Task.Delay(20000)));
                    var stored = Assert.Single(api.Projects.Values);
                    Assert.Equal(project.Id.ToString(), (string)stored["ExternalId"]);
                    Assert.Equal("Revit2024", (string)stored["Application"]);
                    Assert.Equal("Tower", (string)stored["Name"]);
                    var projectId = (string)stored["Id"];
                    Assert.Equal(new[] { "Door", "900 x 2100" }, api.Puts[projectId + "/elements"]["Elements"].Select(e => (string)e["Name"]));
                    Assert.Equal("L1", (string)api.Puts[projectId + "/instances"]["Instances"].Single()["Level"]);
                }
                finally
                {
                    elements.Stop();
                    Configuration.AVAIL_V2_WEB_SERVICE = v2;
                }
            }
            Directory.Delete(storage.BasePath, true);
        }
    }
}
