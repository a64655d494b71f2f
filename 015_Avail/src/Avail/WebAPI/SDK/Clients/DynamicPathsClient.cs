/*
 * Reads the dynamic path configuration and the dynamic paths, and adds new paths. Each call sends
 * a V2HttpRequest through the inherited GET or POST helper against the V2 web service address set
 * on the HttpClient.
 */
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class DynamicPathsClient : AvailClient
    {
        public DynamicPathsClient(RequestContext context) : base(new HttpClient { BaseAddress = Configuration.AVAIL_V2_WEB_SERVICE }, context) { }

        public async Task<List<DynamicPathConfig>> GetDynamicPathConfigAsync(CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = DynamicPathPaths.GetDynamicPathsConfigPath()
            };

            return await GetAsync<List<DynamicPathConfig>>(request, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// The whole list is sent as one payload to the same path that GetDynamicPathsAsync reads.
        /// The non-generic PostAsync returns nothing to the caller.
        /// </summary>
        public async Task AddDynamicPathsAsync(IList<IDynamicPath> dynamicPaths, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = DynamicPathPaths.GetDynamicPathsPath(),
                Payload = dynamicPaths
            };

            await PostAsync(request, ct).ConfigureAwait(false);
        }

        public async Task<List<DynamicPath>> GetDynamicPathsAsync(CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = DynamicPathPaths.GetDynamicPathsPath()
            };

            return await GetAsync<List<DynamicPath>>(request, ct).ConfigureAwait(false);
        }
    }
}
