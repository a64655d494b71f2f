/*
 * Reads and deletes the user's recent searches over the V1 API. Each call builds one V1 request
 * and passes it to the inherited GET or DELETE helper.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using Avail.WebAPI.SDK.Clients.Internal;
using Hydrogen.Net.Core.Models;

namespace Avail.WebAPI.SDK.Clients
{
    public class RecentSearchesClient : AvailClient
    {
        public RecentSearchesClient(RequestContext context) : base(new System.Net.Http.HttpClient(), context)
        {
        }

        /// <summary>
        /// Size, channel id and prefix all go to the path helper, which forms the request URI from
        /// them.
        /// </summary>
        public async Task<List<RecentSearch>> GetRecentSearchesAsync(int size,
                                                                     string channelId,
                                                                     string prefix,
                                                                     CancellationToken ct = default(CancellationToken))
        {
            var request = new V1HttpRequest
            {
                Uri = RecentSearchesPaths.GetRecentSearchesPath(size, channelId, prefix)
            };

            return await GetAsync<List<RecentSearch>>(request, ct);
        }

        public async Task DeleteRecentSearch(RecentSearch recentSearch,
                                             CancellationToken ct = default(CancellationToken))
        {
            // The path is built here from the search's Id. For example, Id 42 becomes
            // v1/searches/42 once the route is added; a null recentSearch throws before any
            // request is made.
            var request = new V1HttpRequest
            {
                Uri = "searches/" + recentSearch.Id,
            };
            await DeleteAsync(request, ct);
        }
    }
}
