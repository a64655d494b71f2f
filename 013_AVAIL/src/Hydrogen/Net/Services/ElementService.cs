using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Elements.Implementations;
using AVAIL.Elements.Models;
using AVAIL.Elements.SDK;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Models = AVAIL.Infrastructure.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Passes the projects the CAD plug-in writes through AVAIL.Elements on to the web API:
    /// between Start and Stop every project received is found (or created) by its id in the host
    /// application, and its elements and instances replace those the web API holds for it.
    /// </summary>
    public class ElementService : AServiceBase, IElementService
    {
        private readonly IElementCommunicator _communicator;
        private CancellationTokenSource _cancellation = new CancellationTokenSource();

        /// <summary>
        /// Reads the files the plug-in writes to the shared elements folder.
        /// </summary>
        public ElementService(ILoginService loginService) : this(loginService, new ElementCommunicator(new BinaryFileStorage()))
        {
        }

        public ElementService(ILoginService loginService, IElementCommunicator communicator) : base(loginService)
        {
            _communicator = communicator;
        }

        /// <summary>
        /// Files already waiting are taken up first. A project the web API does not take is
        /// offered again until it does, or until Stop.
        /// </summary>
        public void Start()
        {
            _communicator.Subscribe(OnElementsReceivedAsync);
            _communicator.OnError(OnError);
            _communicator.Start();
            LOG.Info("Element sync started");
        }

        public void Stop()
        {
            _communicator.Stop();
            LOG.Info("Element sync stopped");
        }

        /// <summary>
        /// Ends the project uploads running now; later ones run as usual.
        /// </summary>
        public void ResetTaskFactory()
        {
            var previous = Interlocked.Exchange(ref _cancellation, new CancellationTokenSource());
            previous.Cancel();
        }

        private async Task OnElementsReceivedAsync(ElementsRecievedArgs args, CancellationToken ct)
        {
            try
            {
                using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(ct, _cancellation.Token))
                {
                    await SyncProjectAsync(args, cancellation.Token).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                LOG.Error($"Elements of project '{args.Project?.Name}' ({args.Project?.Id}) were not synced", ex);
                throw;
            }
        }

        /// <summary>
        /// The project is known to the web API by its id in the host application and by the host
        /// version the plug-in runs in (e.g. "Revit2024").
        /// </summary>
        private async Task SyncProjectAsync(ElementsRecievedArgs args, CancellationToken ct)
        {
            var externalId = args.Project.Id.ToString();
            var application = args.PluginProject.Version;

            var projects = await Elements().GetProjectsAsync(new Models.GetProjectsRequest { ExternalId = externalId, Application = application }, ct).ConfigureAwait(false);
            var project = projects?.Value?.FirstOrDefault()
                          ?? await Elements().CreateProjectAsync(new Models.CreateProjectRequest { ExternalId = externalId, Application = application, Name = args.Project.Name }, ct).ConfigureAwait(false);

            var elements = new Models.ReplaceElementsRequest
            {
                Elements = (args.Elements ?? Enumerable.Empty<Element>()).Select(e => new Models.ElementDto
                {
                    Id = e.Id,
                    ParentId = e.ParentId,
                    Name = e.Name,
                    Entity = e.Entity
                }).ToList()
            };
            await Elements().ReplaceElementsAsync(project.Id, elements, ct).ConfigureAwait(false);

            var instances = new Models.ReplaceInstancesRequest
            {
                Instances = (args.Instances ?? Enumerable.Empty<ElementInstance>()).Select(i => new Models.ElementInstanceDto
                {
                    UniqueId = i.UniqueId,
                    ParentId = i.ParentId,
                    ParentName = i.ParentName,
                    Name = i.Name,
                    Room = i.Room,
                    Level = i.Level,
                    ItemType = i.ItemType
                }).ToList()
            };
            await Elements().ReplaceInstancesAsync(project.Id, instances, ct).ConfigureAwait(false);

            LOG.InfoFormat("Synced project '{0}' ({1}): {2} elements, {3} instances", args.Project.Name, externalId, elements.Elements.Count, instances.Instances.Count);
        }

        private ElementClient Elements()
        {
            return Clients().Elements;
        }

        private void OnError(string message)
        {
            LOG.Error($"Element files: {message}");
        }
    }
}
