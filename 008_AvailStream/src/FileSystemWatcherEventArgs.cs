using System;

namespace Avail.Stream
{
    /// <summary>
    /// A change to a file or folder: Path is the folder that holds it and Name its own name.
    /// </summary>
    public class FileSystemWatcherEventArgs : EventArgs
    {
        public FileSystemWatcherChangeType ChangeType { get; private set; }

        public string Path { get; private set; }

        public string Name { get; private set; }

        public bool IsDirectory { get; private set; }

        public FileSystemWatcherEventArgs(FileSystemWatcherChangeType changeType, string path, string name, bool isDirectory)
        {
            ChangeType = changeType;
            Path = path;
            Name = name;
            IsDirectory = isDirectory;
        }
    }
}
