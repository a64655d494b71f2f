// Plain stand-in for the product's web API server, for tests and local runs only.
// Stream servers, their stream definitions, heartbeats and the plan's global exclusion filters.

using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        private const string STREAM_SERVERS = "streamservers";
        private const string STREAM_DEFINITIONS = "streamdefinitions/";

        private static readonly string[] RESCAN_STATES = { "Initialized", "InProgress", "Complete", "Cancelled", "StartRescanNow" };

        private void RegisterStreamRoutes()
        {
            _routes.Map("GET", "stream/servers", GetStreamServers);
            _routes.Map("POST", "stream/servers", SaveStreamServer);
            _routes.Map("GET", "stream/servers/{id}/definitions", GetStreamDefinitions);
            _routes.Map("POST", "stream/servers/{id}/definitions", SaveStreamDefinition);
            _routes.Map("DELETE", "stream/servers/{id}/definitions", DeleteStreamDefinition);
            _routes.Map("PATCH", "stream/servers/{id}/definitions/{definitionId}", PatchStreamDefinition);
            _routes.Map("POST", "stream/servers/{id}/heartbeat", StreamHeartbeat);
            _routes.Map("GET", "stream/{accountId}/globalexclusions", GetGlobalExclusions);
            _routes.Map("POST", "stream/{accountId}/globalexclusion", SaveGlobalExclusion);
            _routes.Map("POST", "stream/{accountId}/{filterId}/globalexclusion", DeleteGlobalExclusion);
        }

        /// <summary>
        /// The stream servers of the caller's plan.
        /// </summary>
        private ApiResponse GetStreamServers(ApiRequest request)
        {
            return ApiResponse.Ok(new JArray(Store.All(STREAM_SERVERS).Where(s => Json.IdEquals(s.Str("AccountId"), request.User.AccountId.ToString()))));
        }

        /// <summary>
        /// Body: StreamServer; registered (with a new id when it has none) or replaced. Answers it.
        /// </summary>
        private ApiResponse SaveStreamServer(ApiRequest request)
        {
            var server = request.BodyObject;
            if (server == null)
                return ApiResponse.BadRequest("A stream server is required.");

            var id = server.Str("Id");
            var stored = Store.Get(STREAM_SERVERS, id);
            if (Json.IsEmptyId(id))
            {
                id = Guid.NewGuid().ToString();
                server.Set("Id", id);
            }

            var now = DateTime.UtcNow;
            if (Json.IsEmptyId(server.Str("AccountId")))
                server.Set("AccountId", request.User.AccountId.ToString());
            server.Set("DateCreated", stored?.Prop("DateCreated") ?? now);
            server.Set("DateModified", now);

            Store.Put(STREAM_SERVERS, id, server);
            return ApiResponse.Ok(server);
        }

        /// <summary>
        /// stream/servers/{id}/definitions/?is_paused=True|False|(blank): the server's definitions,
        /// narrowed by their IsPaused value when one is asked for.
        /// </summary>
        private ApiResponse GetStreamDefinitions(ApiRequest request)
        {
            var server = Store.Get(STREAM_SERVERS, request["id"]);
            if (server == null)
                return ApiResponse.NotFound("Stream server");

            var hasFilter = bool.TryParse(request.QueryValue("is_paused"), out var isPaused);
            var definitions = Store.All(STREAM_DEFINITIONS + server.Str("Id"))
                .Where(d => !hasFilter || d.Bool("IsPaused") == isPaused);

            return ApiResponse.Ok(new JArray(definitions));
        }

        /// <summary>
        /// Body: StreamDefinition; added (with a new id when it has none) or replaced. Answers it.
        /// </summary>
        private ApiResponse SaveStreamDefinition(ApiRequest request)
        {
            var server = Store.Get(STREAM_SERVERS, request["id"]);
            var definition = request.BodyObject;
            if (server == null)
                return ApiResponse.NotFound("Stream server");
            if (definition == null)
                return ApiResponse.BadRequest("A stream definition is required.");

            var collection = STREAM_DEFINITIONS + server.Str("Id");
            var id = definition.Str("Id");
            var stored = Store.Get(collection, id);
            if (Json.IsEmptyId(id))
            {
                id = Guid.NewGuid().ToString();
                definition.Set("Id", id);
            }

            var now = DateTime.UtcNow;
            if (Json.IsEmptyId(definition.Str("AccountId")))
                definition.Set("AccountId", request.User.AccountId.ToString());
            definition.Set("DateCreated", stored?.Prop("DateCreated") ?? now);
            definition.Set("DateModified", now);

            Store.Put(collection, id, definition);
            return ApiResponse.Ok(definition);
        }

        /// <summary>
        /// Body: the StreamDefinition to delete.
        /// </summary>
        private ApiResponse DeleteStreamDefinition(ApiRequest request)
        {
            var server = Store.Get(STREAM_SERVERS, request["id"]);
            if (server == null)
                return ApiResponse.NotFound("Stream server");

            return Store.Remove(STREAM_DEFINITIONS + server.Str("Id"), request.BodyObject.Str("Id"))
                ? ApiResponse.NoContent()
                : ApiResponse.NotFound("Stream definition");
        }

        /// <summary>
        /// Body: { RescanState } (the enum as its number or name); stored as the name.
        /// </summary>
        private ApiResponse PatchStreamDefinition(ApiRequest request)
        {
            var server = Store.Get(STREAM_SERVERS, request["id"]);
            var definition = server == null ? null : Store.Get(STREAM_DEFINITIONS + server.Str("Id"), request["definitionId"]);
            if (definition == null)
                return ApiResponse.NotFound("Stream definition");

            var state = request.BodyObject.Str("RescanState");
            if (int.TryParse(state, out var index))
                state = index >= 0 && index < RESCAN_STATES.Length ? RESCAN_STATES[index] : null;
            if (state == null)
                return ApiResponse.BadRequest("RescanState is not known.");

            definition.Set("RescanState", state);
            definition.Set("DateModified", DateTime.UtcNow);
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// Body: the StreamServer whose LastSDCheck is set to now (the server is taken from the body).
        /// </summary>
        private ApiResponse StreamHeartbeat(ApiRequest request)
        {
            var server = Store.Get(STREAM_SERVERS, request.BodyObject.Str("Id"));
            if (server == null)
                return ApiResponse.NotFound("Stream server");

            server.Set("LastSDCheck", DateTime.UtcNow);
            return ApiResponse.NoContent();
        }

        /// <summary>
        /// Body: GlobalExclusionFilter; added (with a new FilterId when it has none) or replaced.
        /// </summary>
        private ApiResponse SaveGlobalExclusion(ApiRequest request)
        {
            var filter = request.BodyObject;
            if (filter == null)
                return ApiResponse.BadRequest("A filter is required.");

            var id = filter.Str("FilterId");
            if (Json.IsEmptyId(id))
            {
                id = Guid.NewGuid().ToString();
                filter.Set("FilterId", id);
            }

            var created = Json.Date(filter.Str("DateCreated"));
            if (created == null || created.Value.Year <= 1)
                filter.Set("DateCreated", DateTime.UtcNow);

            Store.Put(GLOBAL_EXCLUSIONS + request["accountId"], id, filter);
            return ApiResponse.NoContent();
        }

        private ApiResponse DeleteGlobalExclusion(ApiRequest request)
        {
            Store.Remove(GLOBAL_EXCLUSIONS + request["accountId"], request["filterId"]);
            return ApiResponse.NoContent();
        }
    }
}
