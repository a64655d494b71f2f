/*
 * Builds the HTTP requests for the stream REST endpoints: servers, definitions, global exclusion
 * filters and the heartbeat. Each method formats a path template with ids, puts any body into a
 * V1HttpRequest, and hands it to the base Get, Post, Patch or Delete. Definition and heartbeat
 * paths are built from StreamServer.Id, so the server object passed in must be set.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;

namespace Avail.Stream
{
    public class StreamClient : WebAPI.SDK.Clients.AvailClient
    {
        /// <summary>
        /// STREAM_SERVER has the same value as this constant.
        /// </summary>
        private const string STREAM_SERVERS_PATH = "stream/servers";
        private const string STREAM_SERVER = "stream/servers";
        private const string STREAM_SERVER_DEFINITION = "stream/servers/{0}/definitions";
        private const string STREAM_SERVER_DEFINITION_ID = "stream/servers/{0}/definitions/{1}";
        /// <summary>
        /// The second placeholder takes the text of the nullable paused flag.
        /// </summary>
        private const string STREAM_SERVER_DEFINITIONS = "stream/servers/{0}/definitions/?is_paused={1}";
        private const string STREAM_SERVER_HEARTBEAT = "stream/servers/{0}/heartbeat";
        /// <summary>
        /// One static HttpClient is shared by every instance built with the RequestContext
        /// constructor.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient();

        private const string STREAM_SERVER_GLOBAL_EXCLUSIONS = "stream/{0}/globalexclusions";
        private const string STREAM_SERVER_GLOBAL_EXCLUSION = "stream/{0}/globalexclusion";
        private const string STREAM_SERVER_GLOBAL_EXCLUSION_DELETE = "stream/{0}/{1}/globalexclusion";

        /// <summary>
        /// AvailClient in Avail.Stream.Clients uses this constructor, so its Stream property shares
        /// the shared HttpClient and the caller's context.
        /// </summary>
        public StreamClient(RequestContext context) : base(_client, context) { }

        /// <summary>
        /// Builds its own authenticated client from the login service and identity, with anonymous
        /// access turned off.
        /// </summary>
        public StreamClient(ILoginService loginService, ClaimsIdentity claimsIdentity) : base(loginService, claimsIdentity, false) { }

        /// <summary>
        /// Async form of GetServers; the token is passed to the base GetAsync.
        /// </summary>
        public Task<List<StreamServer>> GetServersAsync(CancellationToken ct = default)
        {
            var request = new V1HttpRequest() {Uri = STREAM_SERVERS_PATH};
            return GetAsync<List<StreamServer>>(request, ct);
        }

        public List<StreamServer> GetServers()
        {
            var request = new V1HttpRequest() {Uri = STREAM_SERVERS_PATH};
            return Get<List<StreamServer>>(request);
        }

        /// <summary>
        /// Example: a null isPaused formats as "" and gives
        /// stream/servers/{id}/definitions/?is_paused=, while true gives ?is_paused=True. A null
        /// streamServer throws when Id is read.
        /// </summary>
        public List<StreamDefinition> GetDefinitions(StreamServer streamServer, bool? isPaused = null)
        {
            var request = new V1HttpRequest() {Uri = string.Format(STREAM_SERVER_DEFINITIONS, streamServer.Id, isPaused.ToString())};
            return Get<List<StreamDefinition>>(request);
        }

        /// <summary>
        /// Uses the same path with an empty is_paused, but POSTs the server as the body rather than
        /// sending a GET.
        /// </summary>
        public List<StreamDefinition> GetDefinitions(IStreamServer streamServer)
        {
            var request = new V1HttpRequest() {Uri = string.Format(STREAM_SERVER_DEFINITIONS, streamServer.Id, string.Empty), Payload = streamServer};
            return Post<List<StreamDefinition>>(request);
        }

        #region Global Exclusions

        /// <summary>
        /// The account id goes into the path, for example stream/{accountId}/globalexclusions.
        /// </summary>
        public List<GlobalExclusionFilter> GetGlobalFilters(Guid accountId)
        {
            var request = new V1HttpRequest() {Uri = string.Format(STREAM_SERVER_GLOBAL_EXCLUSIONS, accountId)};
            return Get<List<GlobalExclusionFilter>>(request);
        }

        /// <summary>
        /// POSTs the filter to the account's single-exclusion path and ignores any response body.
        /// </summary>
        public void SaveGlobalFilter(Guid accountId, GlobalExclusionFilter filter)
        {
            var request = new V1HttpRequest()
            {
                Uri = string.Format(STREAM_SERVER_GLOBAL_EXCLUSION, accountId),
                Payload = filter
            };
            Post(request);
        }

        /// <summary>
        /// The delete is sent as a POST with no body; the filter id is the second path segment.
        /// </summary>
        public void DeleteGlobalFilter(Guid accountId, Guid filterId)
        {
            var request = new V1HttpRequest()
            {
                Uri = string.Format(STREAM_SERVER_GLOBAL_EXCLUSION_DELETE, accountId, filterId)
            };
            Post(request);
        }

        #endregion

        #region Stream Definitions

        /// <summary>
        /// POSTs the server record to the servers collection and returns the server the API sends
        /// back. StreamService persists the id of that returned server.
        /// </summary>
        public StreamServer SaveStreamServer(StreamServer streamServer)
        {
            var request = new V1HttpRequest()
            {
                Uri = STREAM_SERVERS_PATH,
                Payload = streamServer
            };

            return Post<StreamServer>(request);
        }

        /// <summary>
        /// The target path comes from streamDefinition.StreamServer.Id, so a definition without
        /// StreamServer throws before any request is sent.
        /// </summary>
        public StreamDefinition SaveStreamDefinition(StreamDefinition streamDefinition)
        {
            var request = new V1HttpRequest()
            {
                Uri = string.Format(STREAM_SERVER_DEFINITION, streamDefinition.StreamServer.Id),
                Payload = streamDefinition
            };

            return Post<StreamDefinition>(request);
        }

        /// <summary>
        /// Sends DELETE to the definitions collection path, with the whole definition as the body
        /// rather than its id in the URL.
        /// </summary>
        public void DeleteStreamDefinition(StreamDefinition streamDefinition)
        {
            var request = new V1HttpRequest()
            {
                Uri = string.Format(STREAM_SERVER_DEFINITION, streamDefinition.StreamServer.Id),
                Payload = streamDefinition
            };

            Delete(request);
        }

        /// <summary>
        /// PATCH goes to the path of the single definition, built from both the server id and the
        /// definition id, and only the patch request is sent as the body.
        /// </summary>
        public void PatchStreamDefinition(IStreamDefinition streamDefinition, IStreamDefinitionPatchRequest patchRequest)
        {
            var request = new V1HttpRequest()
            {
                Uri = string.Format(STREAM_SERVER_DEFINITION_ID, streamDefinition.StreamServer.Id, streamDefinition.Id),
                Payload = patchRequest
            };
            Patch(request);
        }

        #endregion

        #region Heartbeat

        /// <summary>
        /// POSTs the server record to that server's heartbeat path.
        /// </summary>
        public void UpdateLastSDCheck(IStreamServer streamServer, string version)
        {
            var request = new V1HttpRequest { Uri = string.Format(STREAM_SERVER_HEARTBEAT, streamServer.Id), Payload = streamServer};
            Post(request);
        }

        #endregion
    }
}
