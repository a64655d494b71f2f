namespace Avail.Stream
{
    /// <summary>
    /// A rename or move: the new folder and name, and the old ones.
    /// </summary>
    public class FileSystemWatcherRenameEventArgs : FileSystemWatcherEventArgs
    {
        public string OldPath { get; private set; }

        public string OldName { get; private set; }

        public FileSystemWatcherRenameEventArgs(string path, string name, string oldPath, string oldName, bool isDirectory)
            : base(FileSystemWatcherChangeType.Rename, path, name, isDirectory)
        {
            OldPath = oldPath;
            OldName = oldName;
        }
    }
}
