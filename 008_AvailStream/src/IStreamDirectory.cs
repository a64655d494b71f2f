/*
 * Directory node with server, name, change type and definition; returns its parent or adds a named
 * subdirectory.
 */
using System;

namespace Avail.Stream
{
    public interface IStreamDirectory
    {
        Guid ServerId { get; set; }

        string FullName { get; set; }

        string Name { get; }

        string ChangeType { get; }

        Guid StreamDefinitionId { get; }

        IStreamDirectory GetParentDirectory();

        IStreamDirectory AddSubDir(string name);
    }
}
