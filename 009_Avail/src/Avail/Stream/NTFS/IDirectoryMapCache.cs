using System;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// The folders of one volume by file reference number, as the scanner fills it and the change
    /// log reader keeps it current.
    /// </summary>
    internal interface IDirectoryMapCache
    {
        void AddEntry(CacheEntry item);

        void AddEntryWithReverseLookup(CacheEntry item);

        void ChangeEntry(Guid frn, Guid newParentFrn, Guid oldParentFrn, string newName);

        void Remove(Guid frn);

        bool DoICare(Guid pFrn);

        bool TryBuildPath(Guid frn, out string path);

        void BuildReverseLookup();

        void MapChildren();

        int CacheCount();

        int ReverseLookupCount();
    }
}
