using System;

namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// Sync progress of one object for one user.
    /// </summary>
    public interface ISynchronizationSequence
    {
        Guid AvailUserId { get; set; }
        Guid SequenceId { get; set; }
        Guid ObjectId { get; set; }
        string ObjectType { get; set; }
        bool IsCompleted { get; set; }
    }
}
