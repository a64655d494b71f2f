/*
 * Reads connector content and authorizes a connector either with supplied credentials or through a
 * browser round trip. In the browser flow, the server is asked for an authorization URI built with
 * the local listener prefix, and that URI is opened in the default browser. A local HttpListener
 * waits for one redirected request and confirms its code query value with the server. The browser
 * is then redirected to the URL the server returns, or to a fixed default.
 */
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class ConnectorsClient : AvailClient
    {
        private HttpListener _httpListener;
        /// <summary>
        /// The same prefix is registered on the listener and sent to the server in the authorize
        /// and confirm paths, so they must match for the redirect to reach this process.
        /// HttpListener requires the trailing slash.
        /// </summary>
        private static readonly string _listenerPort = "http://localhost:35999/";
        private string ListenerPort { get { return _listenerPort; } }

        public ConnectorsClient(RequestContext context) : base(new HttpClient(), context) { }

        public async Task<IContent> GetContentAsync(Guid connectorId, string contentId, CancellationToken ct = new CancellationToken())
        {
            var request = new V1HttpRequest
            {
                Uri = ConnectorPaths.GetContentPath(connectorId, contentId)
            };

            return await GetAsync<Content>(request, ct).ConfigureAwait(false);
        }

        public async Task<bool> AuthorizeConnectorAsync(Guid connectorId, CancellationToken ct = new CancellationToken())
        {
            var request = new V1HttpRequest
            {
                Uri = ConnectorPaths.GetAuthorizePath(connectorId, ListenerPort)
            };

            string connectorAuthUri = await GetAsync<string>(request, ct).ConfigureAwait(false);
            // A null or empty authorization URI returns false before any listener is started or
            // browser opened.
            if (string.IsNullOrEmpty(connectorAuthUri))
            {
                return false;
            }

            var response = await AuthenticateUserOnServerAsync(connectorId, connectorAuthUri, ct).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Username and password are URL-encoded once, by the path builder, so reserved characters
        /// do not break the URI.
        /// </summary>
        public async Task<bool> AuthorizeConnectorWithCredentialsAsync(Guid connectorId, string username, string password, CancellationToken ct = new CancellationToken())
        {
            var request = new V1HttpRequest
            {
                Uri = ConnectorPaths.GetAuthorizeWithCredentialsPath(connectorId, username, password)
            };

            var response = await GetAsync<bool>(request, ct).ConfigureAwait(false);
            return response;
        }

        private async Task<bool> AuthenticateUserOnServerAsync(Guid connectorId, string connectorAuthUri, CancellationToken ct = new CancellationToken())
        {
            bool isAuthorized = false;
            string connectorRedirectUrl = "https://vendor.example/";

            // The listener is started before the browser is launched so that the redirect has a
            // registered endpoint to reach. The using block disposes the listener once one request
            // has been answered.
            using (_httpListener = new HttpListener())
            {
                _httpListener.Prefixes.Add(ListenerPort);

                _httpListener.Start();

                // UseShellExecute lets the operating system open the URI with its default handler
                // rather than treating it as an executable.
                Process.Start(new ProcessStartInfo { FileName = connectorAuthUri, UseShellExecute = true });

                HttpListenerContext context = await _httpListener.GetContextAsync().ConfigureAwait(false);
                // The null-conditional copes with a request that has no query string. A missing or
                // blank code leaves isAuthorized false, but the browser is still redirected below.
                string code = context.Request.QueryString?["code"];

                if (!string.IsNullOrWhiteSpace(code))
                {
                    string redirectUrl = await ConfirmAndStoreCodeAsync(connectorId, code, ListenerPort, ct).ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(redirectUrl))
                    {
                        connectorRedirectUrl = redirectUrl;
                        isAuthorized = true;
                    }
                }

                HttpListenerResponse response = context.Response;

                response.Redirect(connectorRedirectUrl);
                response.Close();
            }

            return isAuthorized;
        }

        private async Task<string> ConfirmAndStoreCodeAsync(Guid connectorId, string code, string redirectUrl, CancellationToken ct = new CancellationToken())
        {
            var request = new V1HttpRequest
            {
                Uri = ConnectorPaths.GetConfirmAndStoreCodePath(connectorId, code, redirectUrl)
            };

            var response = await GetAsync<string>(request, ct).ConfigureAwait(false);
            return response;
        }
    }
}
