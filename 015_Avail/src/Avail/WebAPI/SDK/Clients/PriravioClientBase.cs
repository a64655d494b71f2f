/*
 * Wraps an HttpClient so derived clients can call a JSON web service with a base address, bearer
 * token and standard headers applied to every request. Each verb helper first builds an
 * HttpRequestMessage from an HttpRequest or FormsHttpRequest, then sends it, then turns the
 * response into the requested type. A request that gets 401 (when a login service is present) or
 * 504 is sent once more as a clone built from a copy of its body. A 401 retry first stores a
 * refreshed access token in the shared RequestContext. Deserialized Resource objects, alone or
 * inside a collection, are initialized with this client. Every helper has a blocking counterpart
 * that runs the async work on the thread pool and waits for it.
 */
using Avail.WebAPI.SDK.Clients.Internal;
using Avail.WebAPI.SDK.Exceptions;
using Common.Logging;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Exceptions;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.WebAPI.SDK.Clients
{
    /// <summary>
    /// Generic HTTP client base that wraps an HTTP client with convenience methods for consuming web service resources.
    /// </summary>
    public class AvailClientBase : IAvailClient
    {
        /// <summary>
        /// One static, named logger shared by every client instance; it logs retries and bodies of
        /// failed responses.
        /// </summary>
        protected static readonly ILog LOG = LogManager.GetLogger("Priravio.WebAPI.SDK");
        private readonly HttpClient _client;

        /// <summary>
        /// Shared mutable state: GenerateRequest and ValidateToken paths read and write AccessToken
        /// here, so a refresh done for one request changes the Authorization header of every later
        /// request from this client.
        /// </summary>
        internal readonly RequestContext _requestContext;
        public RequestContext RequestContext => _requestContext;

        /// <summary>
        /// Constructor for client using safe session with a RequestContext built with LoginService
        ///  and allow anonymous refresh tokens
        /// </summary>
        public AvailClientBase(ILoginService loginService)
        {
            // Anonymous mode: AccessToken starts unset, so requests carry a Bearer scheme with no
            // token until ValidateToken or a 401 retry stores one from LoginService.
            _requestContext = new RequestContext()
            {
                BaseAddress = Configuration.AVAIL_WEB_SERVICE,
                AllowAnonymous = true,
                LoginService = loginService
            };
        }

        /// <summary>
        /// Constructor for client using available ClaimsIdentity when user has been authenticated in API
        /// </summary>
        /// <param name="claimsIdentity"></param>
        public AvailClientBase(ILoginService loginService, System.Security.Claims.ClaimsIdentity claimsIdentity, bool allowAnonymous = false)
        {
            // The token, email and subject id are read from the claims "AccessToken", "email" and
            // "sub"; a null identity yields null for all three.
            var accessToken = claimsIdentity?.FindFirst("AccessToken")?.Value;
            if (accessToken == null && !allowAnonymous)
            {
                throw new ArgumentNullException($"access_token is null");
            }

            _requestContext = new RequestContext()
            {
                AccessToken = accessToken,
                BaseAddress = Configuration.AVAIL_WEB_SERVICE,
                Email = claimsIdentity?.FindFirst("email")?.Value,
                ExternalId = claimsIdentity?.FindFirst("sub")?.Value,
                AllowAnonymous = allowAnonymous,
                LoginService = loginService
            };
        }

        /// <summary>
        /// Used by derived clients that supply their own HttpClient and context; the context's
        /// BaseAddress is copied only when the client has none, so one already set on the
        /// HttpClient wins.
        /// </summary>
        protected AvailClientBase(HttpClient client, RequestContext requestContext)
        {
            _client = client;
            _requestContext = requestContext;

            if (_client.BaseAddress == null)
            {
                _client.BaseAddress = requestContext.BaseAddress;
            }
        }

        /// <summary>
        /// Builds, sends and deserializes in that order; a non-200/204 status surfaces as an
        /// exception from DeserializeAsync, not as a default value.
        /// </summary>
        protected async Task<TResponse> GetAsync<TResponse>(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Get,request, cancellationToken);
            var response = await SendAsync(req, cancellationToken);
            var resource = await DeserializeAsync<TResponse>(response);

            // The double cast through object is needed because TResponse has no constraint, so the
            // compiler will not convert it to Resource directly.
            if (resource is Resource)
            {
                ((Resource) (object) resource).Initialize(this);
            }

            return resource;
        }

        protected async Task<TResponse> PostAsync<TResponse>(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Post, request, cancellationToken);
            var response = await SendAsync(req, cancellationToken);

            return await DeserializeAsync<TResponse>(response);
        }

        protected async Task<TResponse> PostAsync<TResponse>(FormsHttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Post, request, cancellationToken);
            var response = await SendAsync(req, cancellationToken);

            return await DeserializeAsync<TResponse>(response);
        }
        protected async Task PostAsync(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Post, request, cancellationToken);
            await SendAsync(req, cancellationToken);
        }

        protected async Task<TResponse> PutAsync<TResponse>(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Put, request, cancellationToken);
            var response = await SendAsync(req, cancellationToken);

            return await DeserializeAsync<TResponse>(response);
        }

        protected async Task PutAsync(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Put, request, cancellationToken);
            await SendAsync(req, cancellationToken);
        }

        protected async Task<TResponse> PatchAsync<TResponse>(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpExtensions.Patch, request, cancellationToken);
            var response = await SendAsync(req, cancellationToken);

            return await DeserializeAsync<TResponse>(response);
        }

        protected async Task PatchAsync(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpExtensions.Patch, request, cancellationToken);
            await SendAsync(req, cancellationToken);
        }

        protected async Task<TResponse> DeleteAsync<TResponse>(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Delete, request, cancellationToken);
            var response = await SendAsync(req, cancellationToken);

            return await DeserializeAsync<TResponse>(response);
        }

        protected async Task DeleteAsync(HttpRequest request, CancellationToken cancellationToken = default)
        {
            var req = await GenerateRequestAsync(HttpMethod.Delete, request, cancellationToken);
            await SendAsync(req, cancellationToken);
        }

        /// <summary>
        /// Sends once and retries at most once. On 401 with a login service, the token is refreshed
        /// before the clone is sent; on 504 the clone goes out with the current token. Any other
        /// status, and the retry's own result, is returned to the caller unchanged.
        /// </summary>
        protected async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken = default)
        {
            HttpContent payload = null;

            // The body is copied before the first send so the retry has its own content; an
            // HttpRequestMessage cannot be sent twice.
            if (request.Content is StringContent c)
            {
                var ct = await c.ReadAsStringAsync();
                payload = new StringContent(ct);
            }

            //handle a limited MultipartFormDataContent just enough to support TaskRequests
            // that must deserialize form request to extract the file name.
            if (request.Content is MultipartFormDataContent formContent)
            {
                // Only the first part of a multipart body is copied, with its bytes, form name and
                // file name.
                var multipartFormDataContentItem = formContent.FirstOrDefault();
                payload = new MultipartFormDataContent();
                ((MultipartFormDataContent)payload).Add(
                    new ByteArrayContent(await multipartFormDataContentItem.ReadAsByteArrayAsync()),
                    multipartFormDataContentItem.Headers.ContentDisposition.Name,
                    multipartFormDataContentItem.Headers.ContentDisposition.FileName);
            }

            var response = await _client.SendAsync(request, cancellationToken);
            // 200 passes straight through; other statuses, such as 204 or 404, are returned as
            // they are unless they are 401 or 504.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // With no login service there is no way to get a new token, so the 401
                    // response is returned and DeserializeAsync turns it into
                    // UnauthorizedException.
                    if (_requestContext.LoginService != null)
                    {
                        LOG.Error($"Refresh Login attempt occurring for {request.RequestUri}");
                        // The new token is stored in the shared context first, so the clone below,
                        // and all later requests, use it.
                        _requestContext.AccessToken = await _requestContext.LoginService.RefreshLoginAsync();

                        // The copied payload, or null when there was no string or multipart body,
                        // is passed to Clone for the retry.
                        var retryRequest = await request.Clone(_requestContext, payload);
                        response = await _client.SendAsync(retryRequest, cancellationToken);
                    }
                }
                else if (response.StatusCode == HttpStatusCode.GatewayTimeout)
                {
                    LOG.Error($"Gateway Timeout: retrying request {request.RequestUri}");
                    var retryRequest = await request.Clone(_requestContext, payload);
                    response = await _client.SendAsync(retryRequest, cancellationToken);
                }
            }

            return response;
        }

        /// <summary>
        /// Maps a status to a result: 200 gives the JSON body as T, 204 gives a new T, 401 and 403
        /// throw UnauthorizedException, and every other status logs the body and throws
        /// AvailWebException.
        /// </summary>
        private async Task<T> DeserializeAsync<T>(HttpResponseMessage response)
        {
            var resource = default(T);

            switch (response.StatusCode)
            {
                // Only 200 is treated as success with a body. Other 2xx codes, such as 201, fall
                // to the default branch and throw AvailWebException.
                case HttpStatusCode.OK:
                    // A 200 whose body is the JSON literal null deserializes to default(T), and
                    // nothing is initialized.
                    if (response.Content != null)
                    {
                        resource = JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());

                        // Items are initialized only when the result implements ICollection, as a
                        // List or an array does; other enumerables are treated as a single object.
                        if (resource is ICollection collection)
                        {
                            foreach (var item in collection)
                            {
                                if (item is Resource resourceObj)
                                {
                                    resourceObj.Initialize(this);
                                }
                            }
                        }
                        else if (resource is Resource resourceObj)
                        {
                            resourceObj.Initialize(this);
                        }
                    }
                    break;

                case HttpStatusCode.NoContent:
                    // A 204 yields an empty object rather than null, so T needs a public
                    // parameterless constructor or this throws.
                    resource = Activator.CreateInstance<T>();
                    break;

                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    string message;
                    try
                    {
                        // The body is expected to be a JSON string; a plain-text body such as
                        // Token expired, with no quotes, raises JsonReaderException, and that
                        // exception's text becomes the message.
                        message = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                    }
                    catch (JsonReaderException e)
                    {
                        message = e.ToString();
                    }
                    throw new UnauthorizedException(message);

                default:
                    var json = await response.Content.ReadAsStringAsync();
                    LOG.Debug(json);
                    throw new AvailWebException(response);
            }
            return resource;
        }

        protected TResponse Get<TResponse>(HttpRequest request)
        {
            // Blocking counterpart of GetAsync; it uses the synchronous GenerateRequest, so
            // FormFile uploads are not sent through this path.
            HttpResponseMessage response = Send(GenerateRequest(HttpMethod.Get, request));
            TResponse resource = Deserialize<TResponse>(response);

            if (resource is Resource)
            {
                ((Resource)(object)resource).Initialize(this);
            }

            return resource;
        }

        protected TResponse Post<TResponse>(HttpRequest request)
        {
            var response = Send(GenerateRequest(HttpMethod.Post,request));

            return Deserialize<TResponse>(response);
        }

        protected void Post(HttpRequest request)
        {
            Send(GenerateRequest(HttpMethod.Post, request));
        }

        protected TResponse Put<TResponse>(HttpRequest request)
        {
            var response = Send(GenerateRequest(HttpMethod.Put, request));

            return Deserialize<TResponse>(response);
        }

        protected void Put(HttpRequest request)
        {
            Send(GenerateRequest(HttpMethod.Put, request));
        }

        protected TResponse Patch<TResponse>(HttpRequest request)
        {
            var response = Send(GenerateRequest(HttpExtensions.Patch, request));

            return Deserialize<TResponse>(response);
        }

        protected void Patch(HttpRequest request)
        {
            Send(GenerateRequest(HttpExtensions.Patch, request));
        }

        protected TResponse Delete<TResponse>(HttpRequest request)
        {
            var response = Send(GenerateRequest(HttpMethod.Delete, request));

            return Deserialize<TResponse>(response);
        }

        protected void Delete(HttpRequest request)
        {
            Send(GenerateRequest(HttpMethod.Delete, request));
        }

        /// <summary>
        /// Blocking form of SendAsync with the same single-retry rules for 401 and 504. Each async
        /// call runs on the thread pool and is waited on, so its continuations do not need the
        /// caller's synchronization context while this thread blocks. Failures from Wait arrive
        /// wrapped in AggregateException.
        /// </summary>
        protected HttpResponseMessage Send(HttpRequestMessage request)
        {
            // Only a StringContent body is copied for the retry; any other body leaves content
            // null for CloneRequest.
            HttpContent content = null;
            if (request.Content != null)
            {
                var c = request.Content as StringContent;
                if (c != null)
                {
                    Task<string> read = Task.Run(() =>
                    {
                        return c.ReadAsStringAsync();
                        
                    });
                    read.Wait();
                    content = new StringContent(read.Result);
                }
            }

            Task<HttpResponseMessage> sendTask = Task.Run(() =>
            {
                return _client.SendAsync(request);
            });

            sendTask.Wait();
            HttpResponseMessage response = sendTask.Result;

            // Unlike SendAsync, no prior check for 200 is made, but only 401 and 504 lead to a
            // retry, so the outcome is the same.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                if (_requestContext.LoginService != null)
                {

                    LOG.Debug($"Refresh Login attempt occurring for {request.Method.Method}: {request.RequestUri}");
                    Task<string> refreshLoginAccessToken = Task.Run(() =>
                    {
                        return _requestContext.LoginService.RefreshLoginAsync();
                    });
                    // The refresh is waited on for at most DEFAULT_TIMEOUT before its result is
                    // read.
                    refreshLoginAccessToken.Wait(Configuration.DEFAULT_TIMEOUT);
                    _requestContext.AccessToken = refreshLoginAccessToken.Result;

                    // The clone is built after the new token is stored, so it goes out with the
                    // refreshed credentials.
                    var retryRequest = CloneRequest(request, content);
                    Task<HttpResponseMessage> retryTask = Task.Run(() =>
                    {
                        return _client.SendAsync(retryRequest);
                    });

                    retryTask.Wait();
                    response = retryTask.Result;
                }
            }
            else if (response.StatusCode == HttpStatusCode.GatewayTimeout)
            {
                // A 504 is retried once with the same token; a second 504 is returned to
                // Deserialize, which throws AvailWebException.
                LOG.Warn($"Gateway Timeout: retrying request {request.Method.Method}: {request.RequestUri}");
                var retryRequest = CloneRequest(request, content);
                Task<HttpResponseMessage> retryTask = Task.Run(() =>
                {
                    return _client.SendAsync(retryRequest);
                });

                retryTask.Wait();
                response = retryTask.Result;
            }

            return response;
        }

        /// <summary>
        /// Blocking wrapper over the async Clone extension, waited on for at most DEFAULT_TIMEOUT
        /// before its result is read.
        /// </summary>
        private HttpRequestMessage CloneRequest(HttpRequestMessage request, HttpContent content)
        {
            Task<HttpRequestMessage> cloneTask = Task.Run(() =>
            {
                return request.Clone(_requestContext,  content);
            });
            cloneTask.Wait(Configuration.DEFAULT_TIMEOUT);

            return cloneTask.Result;
        }

        /// <summary>
        /// For anything other than 200 or 204, the body is logged and AvailWebException is thrown,
        /// as DeserializeAsync does for an error status.
        /// </summary>
        private T Deserialize<T>(HttpResponseMessage response)
        {
            // Same mapping as DeserializeAsync for 200 and 204, including Resource initialization
            // of single objects and ICollection items.
            if(response.StatusCode == HttpStatusCode.OK && response.Content != null)
            {
                Task<string> read =  Task.Run(() => 
                {
                    return response.Content.ReadAsStringAsync();
                });
                read.Wait();

               T obj = JsonConvert.DeserializeObject<T>(read.Result);
                if(obj is ICollection collection)
                {
                    foreach (var item in collection)
                    {
                        if (item is Resource res)
                        {
                            res.Initialize(this);
                        }
                    }
                }
                else if (obj is Resource resource)
                {
                    resource.Initialize(this);
                }

                return obj;
            }

            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return Activator.CreateInstance<T>();
            }

            // The error body is read only for the debug log; the exception takes the response
            // itself.
            Task<string> readResult =  Task.Run(() => 
            {
                return response.Content.ReadAsStringAsync();
            });
            readResult.Wait();
            LOG.Debug(readResult.Result);
            throw new AvailWebException(response);
        }

        private void ValidateToken()
        {
            // A null LoginService makes the comparison null, not false, so only an explicit false
            // from ValidateAccessToken triggers a refresh.
            if(_requestContext.LoginService?.ValidateAccessToken() == false)
            {
                Task<string> tokenTask = Task.Run( () => { return _requestContext.LoginService.RefreshLoginAsync(); } );
                tokenTask.Wait(Configuration.DEFAULT_TIMEOUT);
                _requestContext.AccessToken = tokenTask.Result;
            }
        }

		protected async Task<HttpRequestMessage> GenerateRequestAsync(HttpMethod method, HttpRequest request, CancellationToken ct = default)
        {
            // The token is checked before the headers are applied, so a refreshed token ends up in
            // this request's Authorization header.
            if (request.ValidateToken)
            {
                // need to check expiration and refresh on token
                await ValidateTokenAsync(ct);
            }

            var httpRequest = new HttpRequestMessage(method, request.Uri);

            ApplyHeadersToRequest(httpRequest, request.Headers);

            // A JSON payload takes precedence: FormFile is used only when Payload is null.
            if (request.Payload != null)
            {
                httpRequest.Content = new StringContent(JsonConvert.SerializeObject(request.Payload), Encoding.UTF8, "application/json");
            }
            else if (!string.IsNullOrEmpty(request.FormFile))
            {
                var content = new MultipartFormDataContent();
                // The whole file is read into memory; the file stream is disposed after reading,
                // which is fine because ByteArrayContent keeps its own bytes.
                using (var fs = System.IO.File.OpenRead(request.FormFile))
                using (var streamContent = new StreamContent(fs))
                {
                    var fileContent = new ByteArrayContent(streamContent.ReadAsByteArrayAsync().Result);
                    // The part is sent under form name "file" with file name "file", whatever the
                    // real file is called.
                    content.Add(fileContent, "file", "file");
                    httpRequest.Content = content;
                }

                // Replaces the application/json Accept header that ApplyHeadersToRequest set just
                // above.
                httpRequest.Headers.Accept.Clear();
                httpRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("multipart/form-data"));
            }

            return httpRequest;
        }

        /// <summary>
        /// Races the refresh against DEFAULT_TIMEOUT. If the delay wins, or the token is cancelled
        /// (Task.Delay then completes as cancelled and WhenAny does not throw), the old token is
        /// kept and the refresh is left running.
        /// </summary>
        private async Task ValidateTokenAsync(CancellationToken ct = default)
        {
            if (_requestContext.LoginService?.ValidateAccessToken() == false)
            {
                var tokenTask = _requestContext.LoginService.RefreshLoginAsync();
                if (await Task.WhenAny(tokenTask, Task.Delay(Configuration.DEFAULT_TIMEOUT, ct)) == tokenTask)
                {
                    // The refresh task has already completed here, so Result does not block; a
                    // failed refresh throws AggregateException.
                    _requestContext.AccessToken = tokenTask.Result;
                }
            }
        }

        /// <summary>
        /// Same steps as the JSON overload, but the payload is sent as
        /// application/x-www-form-urlencoded key/value pairs and there is no file upload.
        /// </summary>
        protected async Task<HttpRequestMessage> GenerateRequestAsync(HttpMethod method, FormsHttpRequest request, CancellationToken ct = default)
        {
            if (request.ValidateToken)
            {
                // need to check expiration and refresh on token
                await ValidateTokenAsync(ct);
            }

            var httpRequest = new HttpRequestMessage(method, request.Uri);

            ApplyHeadersToRequest(httpRequest, request.Headers);

            if (request.Payload != null)
            {
                httpRequest.Content = new FormUrlEncodedContent(request.Payload);
            }

            return httpRequest;
        }

        /// <summary>
        /// Synchronous builder used by the blocking helpers; unlike GenerateRequestAsync it ignores
        /// FormFile.
        /// </summary>
        protected HttpRequestMessage GenerateRequest(HttpMethod method, HttpRequest request)
        {
            if (request.ValidateToken)
            {
                // need to check expiration and refresh on token
                ValidateToken(); 
            }

            var httpRequest = new HttpRequestMessage(method, request.Uri);

            ApplyHeadersToRequest(httpRequest, request.Headers);

            // The payload is serialized with Newtonsoft defaults and sent as UTF-8
            // application/json.
            if (request.Payload != null)
            {
                httpRequest.Content = new StringContent(JsonConvert.SerializeObject(request.Payload), Encoding.UTF8, "application/json");
            }

            return httpRequest;
        }

        private void ApplyHeadersToRequest(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            // Accept is reset first so repeated calls never stack several Accept values.
            request.Headers.Accept.Clear();
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Reads the token at build time; when AccessToken is null the header carries the
            // Bearer scheme alone.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _requestContext.AccessToken);
            // A Windows file time: a count of 100-nanosecond ticks in UTC, written as a decimal
            // string.
            request.Headers.Add("system-time", DateTime.UtcNow.ToFileTime().ToString());
            // GetExecutingAssembly returns the assembly that holds this class, so the version sent
            // is this SDK's, not the calling application's.
            request.Headers.Add("x-app-version", Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // Null custom headers are allowed; the standard headers above are still applied.
            if (headers == null) return;
            foreach (var item in headers)
            {
                // Names must be request headers: HttpRequestHeaders.Add rejects content headers
                // such as Content-Type, and it adds a further value when the name is already
                // present.
                request.Headers.Add(item.Key, item.Value);
            }
        }
    }
}
