using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Hydrogen.Net.Core.Models;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// The signed-in user's recent searches, as offered in the search box.
    /// </summary>
    public interface IRecentSearchesService
    {
        /// <summary>
        /// Gets the recent searches that start with the typed terms, only those run in the channel
        /// when a channel id is given.
        /// </summary>
        /// <param name="channelId">The channel identifier, or null for every channel.</param>
        /// <param name="terms">The terms typed so far.</param>
        Task<List<RecentSearch>> GetRecentSearchesAsync(string channelId, string terms, CancellationToken ct = default);

        /// <summary>
        /// Removes a recent search.
        /// </summary>
        Task DeleteRecentSearch(RecentSearch recentSearch, CancellationToken ct = default);
    }
}
