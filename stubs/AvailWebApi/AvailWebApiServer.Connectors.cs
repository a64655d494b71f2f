// Plain stand-in for the product's web API server, for tests and local runs only.
// Connectors: a user connects a seeded connector (ConnectorsCollection) to their account, through
// its sign-in page or with a login and password, and then reads the content of its channels.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        /// <summary>
        /// "user id|connector id" of each connected account.
        /// </summary>
        private readonly HashSet<string> _connectedAccounts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Codes handed out by Authorize, until StoreAuthData takes them: "user id|connector id|redirect URL".
        /// </summary>
        private readonly Dictionary<string, string> _connectorCodes = new Dictionary<string, string>();

        private void RegisterConnectorRoutes()
        {
            _routes.Map("GET", "connectors/auth/Authorize/{id}", AuthorizeConnector);
            _routes.Map("GET", "connectors/auth/StoreAuthData/{id}", StoreConnectorCode);
            _routes.Map("GET", "connectors/auth/{id}", AuthorizeConnectorWithCredentials);
            _routes.Map("GET", "connector/{id}/content/{contentId}", GetConnectorContent);
        }

        /// <summary>
        /// The connector id comes upper-cased in the auth routes and as given in the others.
        /// </summary>
        private static string ConnectorKey(UserRecord user, string connectorId)
        {
            return user.Id + "|" + (Guid.TryParse(connectorId, out var id) ? id.ToString() : connectorId);
        }

        private bool IsConnected(UserRecord user, string connectorId)
        {
            return _connectedAccounts.Contains(ConnectorKey(user, connectorId));
        }

        /// <summary>
        /// ?redirectUrl=: answers the connector's sign-in address. The stand-in signs the caller in at
        /// once, so that address is the redirect URL with a code for StoreAuthData.
        /// </summary>
        private ApiResponse AuthorizeConnector(ApiRequest request)
        {
            var connector = Store.Get(ConnectorsCollection, request["id"]);
            var redirectUrl = request.QueryValue("redirectUrl");
            if (connector == null)
                return ApiResponse.NotFound("Connector");
            if (string.IsNullOrEmpty(redirectUrl))
                return ApiResponse.BadRequest("redirectUrl is required.");

            var code = NewSecret();
            _connectorCodes[code] = ConnectorKey(request.User, request["id"]) + "|" + redirectUrl;
            return ApiResponse.Ok(new JValue(redirectUrl + (redirectUrl.Contains("?") ? "&" : "?") + "code=" + code));
        }

        /// <summary>
        /// ?code=&amp;redirectUrl=: a code Authorize gave this user for this connector and redirect URL
        /// connects the account and answers the connector's mainUrl; any other code answers "".
        /// </summary>
        private ApiResponse StoreConnectorCode(ApiRequest request)
        {
            var connector = Store.Get(ConnectorsCollection, request["id"]);
            if (connector == null)
                return ApiResponse.NotFound("Connector");

            var code = request.QueryValue("code") ?? string.Empty;
            var expected = ConnectorKey(request.User, request["id"]) + "|" + request.QueryValue("redirectUrl");
            if (!_connectorCodes.TryGetValue(code, out var issued) || issued != expected)
                return ApiResponse.Ok(new JValue(string.Empty));

            _connectorCodes.Remove(code);
            _connectedAccounts.Add(ConnectorKey(request.User, request["id"]));
            return ApiResponse.Ok(new JValue(connector.Str("mainUrl") ?? string.Empty));
        }

        /// <summary>
        /// ?login=&amp;password=: any non-empty pair connects the account (nothing is kept of it).
        /// </summary>
        private ApiResponse AuthorizeConnectorWithCredentials(ApiRequest request)
        {
            var connector = Store.Get(ConnectorsCollection, request["id"]);
            if (connector == null)
                return ApiResponse.NotFound("Connector");

            var connected = !string.IsNullOrEmpty(request.QueryValue("login")) && !string.IsNullOrEmpty(request.QueryValue("password"));
            if (connected)
                _connectedAccounts.Add(ConnectorKey(request.User, request["id"]));

            return ApiResponse.Ok(new JValue(connected));
        }

        /// <summary>
        /// Content (by id, avaid or hash) of a channel of the connector, for a connected account.
        /// </summary>
        private ApiResponse GetConnectorContent(ApiRequest request)
        {
            var connector = Store.Get(ConnectorsCollection, request["id"]);
            if (connector == null)
                return ApiResponse.NotFound("Connector");
            if (!IsConnected(request.User, request["id"]))
                return ApiResponse.Error(HttpStatusCode.Forbidden, "The connector is not connected to this account.");

            var channels = Store.All(CHANNELS).Where(c => Json.IdEquals(c.Str("ConnectorId"), request["id"])).Select(ChannelId).ToList();
            var content = _content.FirstOrDefault(c => c.IsKey(request["contentId"]) && c.Channels.Any(channels.Contains));
            return content == null ? ApiResponse.NotFound("Content") : ApiResponse.Ok(ContentJson(content));
        }
    }
}
