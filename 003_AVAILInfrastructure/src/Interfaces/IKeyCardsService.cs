/*
 * Asynchronously fetches the key card layouts for one channel, with optional cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IKeyCardsService
    {
        Task<IEnumerable<KeyCardLayout>> GetLayoutsByChannel(Guid channelId, CancellationToken ct = default);
    }
}
