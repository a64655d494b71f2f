using System.IO;

namespace Avail.Stream.Infrastructure
{
    /// <summary>
    /// Represents the method that will handle the Change, Created, or Deleted event of a FileSystemWatcher class.
    /// </summary>
    public delegate void FileSystemWatcherEventHandler(object sender, FileSystemWatcherEventArgs args);
}
