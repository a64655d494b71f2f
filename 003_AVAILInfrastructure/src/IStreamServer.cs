/*
 * A stream server record keyed by Guid, with its names, its account, a warning flag and message,
 * and the time in LastSDCheck.
 */
using AVAIL.Infrastructure.Interfaces;
using System;

namespace AVAIL.Infrastructure
{
    public interface IStreamServer : IDomainModel<Guid>
    {
        string DisplayName { get; }

        bool HasWarning { get; }

        string Name { get; }

        string WarningMessage { get; }

        Guid AccountId { get; }

        DateTime LastSDCheck { get; }
    }
}
