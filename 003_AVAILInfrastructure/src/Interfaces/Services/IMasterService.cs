using System;

namespace AVAIL.Infrastructure.Interfaces.Services
{
    /// <summary>
    /// Server-side lookups the sync library needs from the master data.
    /// </summary>
    public interface IMasterService
    {
        /// <summary>
        /// The account the user belongs to.
        /// </summary>
        Guid GetAccountId(Guid userId);
    }
}
