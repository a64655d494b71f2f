/*
 * Holds a job identifier along with its total and already sent byte counts.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace Avail.Sync.Packaging
{
    public class JobArgs
    {
        public Guid JobID;
        public UInt64 BytesTotal;
        public UInt64 BytesSent;
    }
}
