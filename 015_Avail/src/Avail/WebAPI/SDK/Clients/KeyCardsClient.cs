/*
 * Fetches a channel's key card layouts from the V2 web service, with overloads that take the
 * channel id as a Guid or as a string.
 */
using AVAIL.Infrastructure;
using Avail.WebAPI.SDK.Clients.Internal;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Avail.WebAPI.SDK.Clients
{
    public class KeyCardsClient : AvailClient
    {
        public KeyCardsClient(RequestContext context) : base(new HttpClient { BaseAddress = Configuration.AVAIL_V2_WEB_SERVICE }, context) { }

        public async Task<List<KeyCardLayout>> GetByChannelIdAsync(Guid channelId, CancellationToken ct = new CancellationToken())
        {
            V2HttpRequest request = new V2HttpRequest
            {
                Uri = KeyCardsPaths.GetKeyCardsPath(channelId)
            };

            return await GetAsync<List<KeyCardLayout>>(request, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// This differs from the Guid overload only in which KeyCardsPaths overload builds the
        /// path. The string is passed on without parsing or validation here.
        /// </summary>
        public async Task<List<KeyCardLayout>> GetByChannelIdAsync(string channelId, CancellationToken ct = new CancellationToken())
        {
            var request = new V2HttpRequest
            {
                Uri = KeyCardsPaths.GetKeyCardsPath(channelId)
            };
            
            return await GetAsync<List<KeyCardLayout>>(request, ct).ConfigureAwait(false);
        }
    }
}
