/*
 * Adds a PATCH method value and a Clone that rebuilds an HttpRequestMessage for sending again.
 * Clone copies the method, URI, version and most headers, and buffers the supplied body into new
 * content. It then stamps a Bearer token taken from the request context and a fresh system-time
 * header, so each clone carries current values rather than the ones on the first request.
 */
using Avail.WebAPI.SDK.Clients.Internal;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Linq;
using System;
using System.IO;

namespace System.Net.Http
{
    internal static class HttpExtensions
    {
        /// <summary>
        /// Each read creates a new HttpMethod instance for the PATCH verb.
        /// </summary>
        public static HttpMethod Patch
        {
            get { return new HttpMethod("PATCH"); }
        }

        // In case you need to send a StreamContent every time, otherwise the content will be lost once the request has been dispatched
        public static async Task<HttpRequestMessage> Clone(this HttpRequestMessage req, RequestContext requestContext, HttpContent content)
        {
            var clone = new HttpRequestMessage(req.Method, req.RequestUri);
            if (content != null)
            {
                // The string body is copied into a MemoryStream rewound to position 0, so the
                // clone's StreamContent reads the bytes from the start.
                if (content is StringContent)
                {
                    var ms = new System.IO.MemoryStream();
                    await content.CopyToAsync(ms).ConfigureAwait(false);
                    ms.Position = 0;
                    clone.Content = new StreamContent(ms);

                    // Content headers are copied from req.Content, not from the content argument,
                    // so req.Content must be non-null on this branch.
                    foreach (var h in req.Content.Headers)
                    {
                        clone.Content.Headers.Add(h.Key, h.Value);
                    }
                }
                else if (content is MultipartFormDataContent)
                {
                    // Only the first part of a multipart body is rebuilt, as a ByteArrayContent
                    // that keeps that part's Content-Disposition name and file name. Any other
                    // content type leaves the clone without a body.
                    HttpContent multipartFormDataContentItem = (content as MultipartFormDataContent).FirstOrDefault();
                    clone.Content = new MultipartFormDataContent();
                    MultipartFormDataContent c = (MultipartFormDataContent)clone.Content;
                    byte[] bytes = await multipartFormDataContentItem.ReadAsByteArrayAsync();
                    c.Add(new ByteArrayContent(bytes), multipartFormDataContentItem.Headers.ContentDisposition.Name, multipartFormDataContentItem.Headers.ContentDisposition.FileName);
                }
            }

            clone.Version = req.Version;

            foreach (var prop in req.Headers)
            {
                // Need to skip the authorization and date header as it is not needed as we will have the latest ones.
                if (prop.Key != "Authorization" && prop.Key != "system-time")
                    clone.Headers.TryAddWithoutValidation(prop.Key, prop.Value);
            }

            clone.Headers.Authorization = new AuthenticationHeaderValue("Bearer", requestContext.AccessToken);
            // The time is sent as a Windows file time count from DateTime.ToFileTime, written as a
            // decimal string.
            clone.Headers.Add("system-time", DateTime.UtcNow.ToFileTime().ToString());

            return clone;
        }
    }
}
