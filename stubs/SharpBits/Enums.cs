// Plain stand-in for the BITS transfer API (SharpBits.Base): only the members Avail.Sync calls.
using System;

namespace SharpBits.Base
{
    public enum JobType
    {
        Download,
        Upload,
        UploadReply
    }

    public enum JobState
    {
        Queued,
        Transferring,
        Suspended,
        Error,
        Transferred,
        Acknowledged,
        Cancelled
    }

    /// <summary>
    /// Which notifications the manager raises for a job.
    /// </summary>
    [Flags]
    public enum NotificationFlags
    {
        JobTransferred = 1,
        JobError = 2,
        JobModification = 8
    }
}
