// Plain stand-in for the product's web API server, for tests and local runs only.
// An HttpListener on 127.0.0.1 at a port the caller chooses, an in-memory store, JSON through
// Newtonsoft, and only the routes the web API SDK calls. Point the SDK's Configuration base
// addresses (AVAIL_WEB_SERVICE, AVAIL_V2_WEB_SERVICE, AVAIL_V2_AUTH_SERVICE) at BaseAddress.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace AvailWebApi
{
    /// <summary>
    /// A small working replacement of the web API server. Every route except sign-in, file
    /// downloads and thumbnails answers 401 when the bearer token is missing, unreadable or past
    /// its exp.
    /// </summary>
    public sealed partial class AvailWebApiServer : IDisposable
    {
        /// <summary>
        /// Store collection names that hold data the SDK only reads; seed them with Store.Put.
        /// Items are JSON objects as the clients deserialize them.
        /// </summary>
        public const string ApplicationsCollection = "addinapplications";
        public const string ApplicationConfigurationCollection = "applicationconfiguration";
        public const string DynamicPathConfigsCollection = "dynamicpathconfigs";
        public const string ProvidersCollection = "providers";
        public const string ConnectorsCollection = "connectors";

        /// <summary>
        /// Key card layouts of one channel: KeyCardLayoutsCollection + channel id.
        /// </summary>
        public const string KeyCardLayoutsCollection = "keycardlayouts/";

        /// <summary>
        /// Flag configurations of one plan (account): FlagsCollection + account id.
        /// </summary>
        public const string FlagsCollection = "flags/";

        /// <summary>
        /// Groups (as shared users) of one plan (account): GroupsCollection + account id.
        /// </summary>
        public const string GroupsCollection = "groups/";

        private readonly RouteTable _routes = new RouteTable();
        private readonly Dictionary<Guid, UserRecord> _users = new Dictionary<Guid, UserRecord>();
        private readonly List<ContentRecord> _content = new List<ContentRecord>();
        private readonly List<RecentSearchRecord> _recentSearches = new List<RecentSearchRecord>();
        private HttpListener _listener;
        private Task _loop;

        public AvailWebApiServer(int port)
        {
            Port = port;
            RegisterRoutes();
        }

        /// <summary>
        /// Creates a server on the given port (0 picks a free one) and starts it.
        /// </summary>
        public static AvailWebApiServer Start(int port)
        {
            var server = new AvailWebApiServer(port);
            server.Start();
            return server;
        }

        public int Port { get; private set; }

        /// <summary>
        /// "http://127.0.0.1:{port}/"; every SDK route is relative to it.
        /// </summary>
        public Uri BaseAddress => new Uri($"http://127.0.0.1:{Port}/");

        /// <summary>
        /// Lifetime of the access tokens issued from now on.
        /// </summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(1);

        public MemoryStore Store { get; } = new MemoryStore();

        public bool IsRunning => _listener != null && _listener.IsListening;

        public void Start()
        {
            if (IsRunning)
                return;

            if (Port == 0)
                Port = FindFreePort();

            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseAddress.ToString());
            _listener.Start();
            _loop = Task.Run(ListenAsync);
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener == null)
                return;

            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }

            try
            {
                _loop?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void RegisterRoutes()
        {
            RegisterLoginRoutes();
            RegisterSignInRoutes();
            RegisterChannelRoutes();
            RegisterConnectorRoutes();
            RegisterContentRoutes();
            RegisterSearchRoutes();
            RegisterAccountRoutes();
            RegisterGroupRoutes();
            RegisterStreamRoutes();
            RegisterDownloadRoutes();
            RegisterElementRoutes();
        }

        public static int FindFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task ListenAsync()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // Stop() ends GetContextAsync with an exception; that ends the loop.
                    break;
                }

                var _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            ApiResponse response;
            try
            {
                response = Dispatch(context.Request);
            }
            catch (Exception e)
            {
                response = ApiResponse.Error(HttpStatusCode.InternalServerError, e.Message);
            }

            try
            {
                Write(context.Response, response);
            }
            catch (Exception)
            {
                // The client went away; nothing left to answer.
            }
        }

        private ApiResponse Dispatch(HttpListenerRequest httpRequest)
        {
            var request = new ApiRequest
            {
                Method = httpRequest.HttpMethod,
                ContentType = httpRequest.ContentType,
                BodyBytes = ReadBody(httpRequest)
            };
            request.SetUrl(httpRequest.RawUrl);

            var route = _routes.Find(request, out var pathMatched);
            if (route == null)
            {
                return pathMatched
                    ? ApiResponse.Error(HttpStatusCode.MethodNotAllowed, $"{request.Method} is not allowed here.")
                    : ApiResponse.NotFound("Route " + string.Join("/", request.Segments));
            }

            lock (Store.SyncRoot)
            {
                if (!route.Anonymous)
                {
                    var user = Authenticate(httpRequest.Headers["Authorization"]);
                    if (user == null)
                        return ApiResponse.Unauthorized("Authorization has been denied for this request.");

                    request.User = user;
                }

                try
                {
                    return route.Handler(request);
                }
                catch (Newtonsoft.Json.JsonException e)
                {
                    return ApiResponse.BadRequest(e.Message);
                }
            }
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
                return new byte[0];

            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static void Write(HttpListenerResponse httpResponse, ApiResponse response)
        {
            httpResponse.StatusCode = response.Status;
            foreach (var header in response.Headers)
                httpResponse.AddHeader(header.Key, header.Value);

            if (response.Bytes != null && response.Status != 204)
            {
                httpResponse.ContentType = response.ContentType;
                httpResponse.ContentLength64 = response.Bytes.Length;
                httpResponse.OutputStream.Write(response.Bytes, 0, response.Bytes.Length);
            }

            httpResponse.Close();
        }
    }
}
