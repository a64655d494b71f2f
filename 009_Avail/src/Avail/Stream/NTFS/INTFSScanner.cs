using Avail.Stream.Infrastructure;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Builds a volume's folder map and reports the files of newly watched folders as creates.
    /// </summary>
    internal interface INTFSScanner
    {
        event FileSystemWatcherEventHandler OnCreate;

        void Init();

        void Scan();

        void ScanFolderCreate(string folder, bool subPaths);
    }
}
