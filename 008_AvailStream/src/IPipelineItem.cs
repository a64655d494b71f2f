/*
 * Describes one file-system event moving through a pipeline: its event args, post-operation args,
 * file hash, root directory and server, whether it was handled, and a Guid-keyed map of possible
 * owners, each paired with its own post-operation args.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Avail.Stream
{
    public interface IPipelineItem
    {
        Dictionary<Guid, FileSystemWatcherEventArgs> mOwners { get; set; }

        FileSystemWatcherEventArgs FileSystemWatcherEventArgs { get; set; }

        FileSystemWatcherEventArgs PostOperation { get; set; }

        string FileHash { get; set; }

        Guid? Owner { get; set; }

        DirectoryInfo RootDirectory { get; set; }

        Guid ServerId { get; set; }

        bool WasHandled { get; set; }

        int NumPossibleOwners { get; set; }

        void AddOwner(Guid owner, FileSystemWatcherEventArgs postOperation);

        Dictionary<Guid, FileSystemWatcherEventArgs> GetOwners();
    }
}
