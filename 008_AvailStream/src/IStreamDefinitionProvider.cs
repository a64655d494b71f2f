/*
 * Looks up one stream definition by user, server and definition Guids.
 */
using System;

namespace Avail.Stream
{
    public interface IStreamDefinitionProvider
    {
        IStreamDefinition GetStreamDefinitionById(Guid availUserId,
            Guid serverId, Guid streamDefinitionId);
    }
}
