// Plain stand-in for the BITS transfer API (SharpBits.Base): only the members Avail.Sync calls.
using System;

namespace SharpBits.Base
{
    public class NotificationEventArgs : EventArgs
    {
        internal NotificationEventArgs(BitsJob job)
        {
            Job = job;
        }

        public BitsJob Job { get; private set; }
    }

    public class ErrorNotificationEventArgs : NotificationEventArgs
    {
        internal ErrorNotificationEventArgs(BitsJob job, BitsError error) : base(job)
        {
            Error = error;
        }

        public BitsError Error { get; private set; }
    }

    public class BitsInterfaceNotificationEventArgs : EventArgs
    {
        public string Description { get; internal set; }

        public string Message { get; internal set; }
    }

    public class BitsError
    {
        internal BitsError(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    public class JobProgress
    {
        public ulong BytesTotal { get; internal set; }

        public ulong BytesTransferred { get; internal set; }
    }
}
