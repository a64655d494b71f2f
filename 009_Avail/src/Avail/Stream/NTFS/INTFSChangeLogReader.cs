using Avail.Stream.Infrastructure;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Reads a volume's change journal and reports the changes in watched folders.
    /// </summary>
    internal interface INTFSChangeLogReader
    {
        event FileSystemWatcherEventHandler OnCreate;

        event FileSystemWatcherEventHandler OnDelete;

        event FileSystemWatcherEventHandler OnModify;

        event FileSystemWatcherRenameEventHandler OnRename;

        void Init();

        void Read();
    }
}
