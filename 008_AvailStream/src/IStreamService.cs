using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using AVAIL.Infrastructure;
using Hydrogen.Net.Core.Models;

namespace Avail.Stream
{
    public interface IStreamService
    {
        IStreamServer GetStreamServer();

        /// <summary>
        /// Get the list of available streams
        /// </summary>
        /// <param name="server">The server to retrieve the list of stream definitions for</param>
        /// <param name="isPaused">Tells the service whether to return stream defs that are paused or not.  Default
        /// behavior is to return all stream definitions</param>
        /// <returns>list of all stream definitions</returns>
        IEnumerable<IStreamDefinition> Get(IStreamServer server, bool? isPaused = null);

        /// <summary>
        /// Get the list of available streams
        /// </summary>
        /// <param name="server">The server to retrieve the list of stream definitions for</param>
        /// <param name="isPaused">Tells the service whether to return stream defs that are paused or not.  Default
        /// behavior is to return all stream definitions</param>
        /// <returns>list of all stream definitions</returns>
        Task<IEnumerable<IStreamDefinition>> GetAsync(IStreamServer server, bool? isPaused = null);

        /// <summary>
        /// Update the persisted version of the stream definition with the information
        /// contained in the stream definition that was passed in.  The returned object reflects
        /// what is contained in the persistence store after saving
        /// </summary>
        /// <param name="streamDef">The object populated with changes that one wants to persist to storage</param>
        /// <returns>Returns the refreshed copy of the object after it has been saved.</returns>
        IStreamDefinition Save(IStreamDefinition streamDef);

        /// <summary>
        /// Update the persisted version of the stream definition with the information
        /// contained in the stream definition that was passed in.  The returned object reflects
        /// what is contained in the persistence store after saving
        /// </summary>
        /// <param name="streamDef">The object populated with changes that one wants to persist to storage</param>
        /// <returns>Returns the refreshed copy of the object after it has been saved.</returns>
        Task<IStreamDefinition> SaveAsync(IStreamDefinition streamDef);

        /// <summary>
        /// The default token means the call cannot be cancelled.
        /// </summary>
        Task<IEnumerable<IStreamServer>> GetServersAsync(CancellationToken ct = default(CancellationToken));

        Task DeleteStreamDefinitionAsync(IStreamDefinition streamDefinition);

        Task PatchStreamDefinitionAsync(IStreamDefinition streamDefinition,
            IStreamDefinitionPatchRequest patchRequest);

        /// <summary>
        /// Returns the concrete GlobalExclusionFilter type instead of the IGlobalExclusionFilter
        /// interface used by IStreamGlobalFiltersProvider.
        /// </summary>
        IEnumerable<GlobalExclusionFilter> GetGlobalFilters(Guid accountId);
    }
}
