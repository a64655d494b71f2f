/*
 * Implements IStreamService on top of the stream API client. Each method builds a fresh
 * AvailClient from the authentication service and the local ClaimsIdentity, makes one call, and
 * returns the result. Definitions fetched through Get are linked to the server passed in, which
 * the later save, delete and patch calls need to build their URLs. GetStreamServer registers this
 * machine with the API and stores the returned id locally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.Stream.Clients;
using Avail.Stream.Helpers;
using Avail.WebAPI.SDK.Exceptions;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;

namespace Avail.Stream
{
    public class StreamService : AServiceBase, IStreamService
    {
        public StreamService(ILoginService loginService) : base(loginService) { }

        /// <summary>
        /// Passing the value as StreamServer picks the GET overload of GetDefinitions. An
        /// IStreamServer that is not a StreamServer becomes null and throws when its Id is read.
        /// </summary>
        public IEnumerable<IStreamDefinition> Get(IStreamServer streamServer, bool? isPaused = null)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            var results = clients.Stream.GetDefinitions(streamServer as StreamServer, isPaused);
            // Each definition returned gets the caller's server, so Save, Delete and Patch can
            // later read StreamServer.Id from it.
            foreach (var result in results) result.StreamServer = streamServer as StreamServer;
            return results;
        }

        /// <summary>
        /// The work is done on the calling thread; the returned Task is already complete.
        /// </summary>
        public Task<IEnumerable<IStreamDefinition>> GetAsync(IStreamServer streamServer, bool? isPaused = null)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            var results = clients.Stream.GetDefinitions(streamServer as StreamServer, isPaused);
            foreach (var result in results) result.StreamServer = streamServer as StreamServer;
            return Task.FromResult((IEnumerable<IStreamDefinition>)results);
        }

        /// <summary>
        /// Runs the synchronous Get through StartNewNoDB instead of completing on the calling
        /// thread.
        /// </summary>
        public Task<IEnumerable<IStreamDefinition>> GetAsync(StreamServer server)
        {
            return StartNewNoDB(() => Get(server));
        }

        /// <summary>
        /// Any exception yields an empty list without logging, so callers cannot tell a failure
        /// from having no servers.
        /// </summary>
        public IEnumerable<StreamServer> GetServers()
        {
            try
            {
                var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
                return clients.Stream.GetServers();
            }
            catch
            {
                return new List<StreamServer>();
            }
        }

        /// <summary>
        /// Web API errors are logged through LogAvailWebException and all other errors through LOG.
        /// Both cases return an empty list.
        /// </summary>
        public async Task<IEnumerable<IStreamServer>> GetServersAsync(CancellationToken ct = default)
        {
            try
            {
                var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
                return await clients.Stream.GetServersAsync(ct);
            }
            catch (AvailWebException awe)
            {
                LogAvailWebException(awe);
                return new List<StreamServer>();
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
                return new List<StreamServer>();
            }
        }

        /// <summary>
        /// The explicit interface member forwards to the public method that returns the concrete
        /// StreamServer.
        /// </summary>
        IStreamServer IStreamService.GetStreamServer() => GetStreamServer();

        /// <summary>
        /// Order matters here: build the local record, stamp the assembly version, save it to the
        /// API, then persist the id the API returned. That makes the stored id match the
        /// server-side record on later runs.
        /// </summary>
        public StreamServer GetStreamServer()
        {
            var availSettings = StreamServerHelper.CreateStreamServer();
            availSettings.StreamVersionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            availSettings = clients.Stream.SaveStreamServer(availSettings);
            StreamServerHelper.PersistServerStream(availSettings);

            return availSettings;
        }

        public IEnumerable<GlobalExclusionFilter> GetGlobalFilters(Guid accountId)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            return clients.Stream.GetGlobalFilters(accountId);
        }

        public void SaveGlobalFilter(Guid accountId, GlobalExclusionFilter filter)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            clients.Stream.SaveGlobalFilter(accountId, filter);
        }

        public void DeleteGlobalFilter(Guid accountId, Guid filterId)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            clients.Stream.DeleteGlobalFilter(accountId, filterId);
        }

        /// <summary>
        /// A definition that is not a StreamDefinition becomes null, and Save then throws when it
        /// reads Author.
        /// </summary>
        public IStreamDefinition Save(IStreamDefinition streamDef) => Save(streamDef as StreamDefinition);

        /// <summary>
        /// Before sending, a missing Author is filled from the local credentials' email, and null
        /// filter group sets are replaced with empty ones.
        /// </summary>
        public StreamDefinition Save(StreamDefinition streamDef)
        {
            if (streamDef.Author == null)
                streamDef.Author = new User() {Email = ApplicationContext.LocalCredentials.Email};

            if (streamDef.ExclusionFilterGroups == null)
                streamDef.ExclusionFilterGroups = new HashSet<ContentFilterGroup>();

            if (streamDef.InclusionFilterGroups == null)
                streamDef.InclusionFilterGroups = new HashSet<ContentFilterGroup>();

            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            return clients.Stream.SaveStreamDefinition(streamDef);
        }

        /// <summary>
        /// Both SaveAsync overloads run Save through StartNewNoDB.
        /// </summary>
        public Task<IStreamDefinition> SaveAsync(IStreamDefinition streamDef)
        {
            return StartNewNoDB(() => Save(streamDef));
        }

        public Task<StreamDefinition> SaveAsync(StreamDefinition streamDef)
        {
            return StartNewNoDB(() => Save(streamDef));
        }

        /// <summary>
        /// The definition must be a StreamDefinition with StreamServer set, because the client
        /// builds the path from StreamServer.Id.
        /// </summary>
        public void DeleteStreamDefinition(IStreamDefinition streamDefinition)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            clients.Stream.DeleteStreamDefinition(streamDefinition as StreamDefinition);
        }

        /// <summary>
        /// Runs DeleteStreamDefinition through StartNewNoDB.
        /// </summary>
        public Task DeleteStreamDefinitionAsync(IStreamDefinition streamDefinition)
        {
            return StartNewNoDB(() => { DeleteStreamDefinition(streamDefinition); });
        }

        public Task PatchStreamDefinitionAsync(IStreamDefinition streamDefinition, IStreamDefinitionPatchRequest patchRequest)
        {
            return StartNewNoDB(() =>
            {
                PatchStreamDefinition(streamDefinition, patchRequest);
            });
        }

        /// <summary>
        /// Sends only the patch request as the body, to the definition's own path.
        /// </summary>
        public void PatchStreamDefinition(IStreamDefinition streamDefinition, IStreamDefinitionPatchRequest patchRequest)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            clients.Stream.PatchStreamDefinition(streamDefinition, patchRequest);
        }

        /// <summary>
        /// The version argument is passed on to the client's heartbeat call.
        /// </summary>
        public void UpdateLastSDCheck(IStreamServer streamServer, string version)
        {
            var clients = new AvailClient(AuthenticationService, ApplicationContext.LocalCredentials.ClaimsIdentity);
            clients.Stream.UpdateLastSDCheck(streamServer, version);
        }

    }
}
