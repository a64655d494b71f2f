using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;
using Hydrogen.Net.Core.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Recent searches through the recent-searches client of the web API.
    /// </summary>
    public class RecentSearchesService : AServiceBase, IRecentSearchesService
    {
        /// <summary>
        /// How many recent searches are asked for. The search box shows fewer, but it drops those
        /// that do not fit its scope, so it is sent more than it shows.
        /// </summary>
        private const int RECENT_SEARCHES_SIZE = 10;

        public RecentSearchesService(ILoginService loginService) : base(loginService) { }

        /// <summary>
        /// Terms and channel id are escaped for the query string; a missing one is sent empty.
        /// </summary>
        public Task<List<RecentSearch>> GetRecentSearchesAsync(string channelId, string terms, CancellationToken ct = default)
        {
            return Clients().RecentSearches.GetRecentSearchesAsync(RECENT_SEARCHES_SIZE,
                                                                   Uri.EscapeDataString(channelId ?? string.Empty),
                                                                   Uri.EscapeDataString(terms ?? string.Empty),
                                                                   ct);
        }

        public Task DeleteRecentSearch(RecentSearch recentSearch, CancellationToken ct = default)
        {
            return Clients().RecentSearches.DeleteRecentSearch(recentSearch, ct);
        }
    }
}
