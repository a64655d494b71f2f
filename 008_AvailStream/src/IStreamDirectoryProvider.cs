/*
 * Saves, deletes and renames stream directories for a user; delete takes a content callback, and
 * rename takes an optional callback with old and new content.
 */
using System;

namespace Avail.Stream
{
    public interface IStreamDirectoryProvider
    {
        void Delete(Guid availUserId, IStreamDirectory streamDirectory, Action<IStreamContent> action);

        void Rename(Guid availUserId, IStreamDirectory oldStreamDirectory,
            IStreamDirectory newStreamDirectory,
            Action<IStreamContent, IStreamContent> action = null);

        void Save(Guid availUserId, IStreamDirectory streamDirectory);
    }
}
