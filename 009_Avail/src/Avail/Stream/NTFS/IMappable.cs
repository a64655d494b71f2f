namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Marks folders of a volume as watched (or no longer watched), optionally with their sub
    /// folders.
    /// </summary>
    internal interface IMappable
    {
        void MapDirectory(string path, bool subPaths);

        void UnMapDirectory(string path, bool subPaths);
    }
}
