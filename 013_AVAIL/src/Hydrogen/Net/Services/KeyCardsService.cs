using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Avail.WebAPI.SDK.Clients;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Key card layouts over the web API, read with the current local credentials.
    /// </summary>
    public class KeyCardsService : AServiceBase, IKeyCardsService
    {
        #region constructors
        public KeyCardsService(ILoginService loginService) : base(loginService)
        {
        }
        #endregion

        #region methods
        public async Task<IEnumerable<KeyCardLayout>> GetLayoutsByChannel(Guid channelId, CancellationToken ct = default)
        {
            var client = Clients().KeyCards;
            return await client.GetByChannelIdAsync(channelId, ct).ConfigureAwait(false);
        }
        #endregion
    }
}
