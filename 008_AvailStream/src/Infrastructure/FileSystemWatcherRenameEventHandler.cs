using System.IO;

namespace Avail.Stream.Infrastructure
{
    /// <summary>
    /// Represents the method that will handle the Renamed event of a FileSystemWatcher class.
    /// </summary>
    public delegate void FileSystemWatcherRenameEventHandler(object sender, FileSystemWatcherRenameEventArgs args);
}
