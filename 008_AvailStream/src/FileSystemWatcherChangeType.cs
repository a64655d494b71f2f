using System.IO;

namespace Avail.Stream
{
    //
    // Summary:
    //     Represents the type of directory event that occurred.
    public enum FileSystemWatcherChangeType
    {
        //
        // Summary:
        //     The creation of a file or folder.
        Created = 0,
        //
        // Summary:
        //     The deletion of a file or folder.
        Deleted = 1,
        //
        // Summary:
        //     The change of a file or folder. The types of changes include: changes to size,
        //     attributes, security settings, last write, and last access time.
        Changed = 2,
        //
        // Summary:
        //     The renaming of a file or folder.
        Rename = 3
    }
}
