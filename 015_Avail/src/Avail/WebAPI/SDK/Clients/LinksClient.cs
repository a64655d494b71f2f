/*
 * Creates links and reads them back by id through the inherited POST and GET helpers.
 */
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class LinksClient : AvailClient
    {
        public LinksClient(RequestContext context) : base(new HttpClient { BaseAddress = Configuration.AVAIL_V2_WEB_SERVICE }, context) { }

        /// <summary>
        /// The link goes out as the payload, and the POST result is read as a string and returned
        /// as is.
        /// </summary>
        public async Task<string> CreateLinkAsync(ILink link, CancellationToken ct = new CancellationToken())
        {
            var request = new V1HttpRequest
            {
                Uri = LinkPaths.CreateLinkPath(),
                Payload = link
            };

            return await PostAsync<string>(request, ct).ConfigureAwait(false);
        }

        public async Task<ILink> GetLinkAsync(string id, CancellationToken ct = new CancellationToken())
        {
            var request = new V1HttpRequest
            {
                Uri = LinkPaths.GetLinkPath(id)
            };

            // The response is deserialized as the concrete Link type, since an interface cannot be
            // instantiated, and then returned as ILink.
            return await GetAsync<Link>(request, ct).ConfigureAwait(false);
        }
    }
}
