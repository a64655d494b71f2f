using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using Common.Logging;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Caches the entries of one volume by FRN, with parent links and child sets, plus a reverse
    /// map from built path to FRN. Paths are built by walking parent links, so the reverse map has
    /// to be updated whenever a name or parent changes.
    /// </summary>
    internal class DirectoryMapCache : IMappable, IDirectoryMapCache
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(DirectoryMapCache));

        // A cache of all known Guid representations of directories
        // Contains mappings for FRN => directory entry
        private ConcurrentDictionary<Guid, CacheEntry> mCache;

        // A cache of all known directories ordered by path => FRN for faster lookup of
        // actual directory by path string.
        private ConcurrentDictionary<string, Guid> mReverseCache;
        private string mVolume;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="volume">Volume ID of the NTFS filesystem</param>
        public DirectoryMapCache(string volume)
        {
            // Creating the Cache dictionary of uses the Guid(FRN)
            // for its key and the CacheEntry for its value
            mCache = new ConcurrentDictionary<Guid, CacheEntry>();

            // Creates the Reverse cache dictionary that uses
            // the String(string representation of the file path)
            // as its key and the Guid(FRN) as its value
            mReverseCache = new ConcurrentDictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);

            // sets the Volume with the passed in volume
            mVolume = volume;
        }

        /// <summary>
        /// Maps all of the children for all the files within the Cache
        /// </summary>
        public void MapChildren()
        {
            // iterate through the Cache dictionary
            foreach (KeyValuePair<Guid, CacheEntry> kvp in this.mCache)
            {
                // Entries whose parent is not cached get no parent link. Run after all entries are
                // added so each child finds its parent regardless of insertion order.
                CacheEntry item;

                // if the parent exists within the Cache dictionary
                // , add the current File Reference number to the children of the parent
                if (mCache.TryGetValue(kvp.Value.ParentFileReferenceNumber, out item))
                    item.AddChild(kvp.Key);
            }
        }

        /// <summary>
        /// Builds the reverse lookup cache
        /// </summary>
        public void BuildReverseLookup()
        {
            // Every ancestor must already be cached, or an entry's path stops at the first missing
            // parent and comes out shorter than the real one.
            LOG.Debug("Building Reverse Lookup...");
            // uses the original cache and boils it down into a Reverse cache
            // this reaverse cache has key value pairs that map complete path => FRN
            foreach (var kvp in mCache)
            {
                Guid sid = kvp.Key;                         //get the FRN
                CacheEntry entry = kvp.Value;               //get the CacheEntry

                // TryAdd keeps the first FRN when two entries build the same path, compared
                // without regard to case.
                string full = this.BuildPath(entry);

                // Add the FRN with its complete path to the cache
                mReverseCache.TryAdd(full, sid);
            }

            LOG.Debug("FINISHED Building Reverse Lookup...");
        }



        /// <summary>
        /// Find FRN within the cache dictionary
        /// </summary>
        /// <param name="frn">FRN to find</param>
        /// <returns></returns>
        public bool Contains(Guid frn)
        {
            return mCache.ContainsKey(frn);
        }

        /// <summary>
        /// Determines if the directory map cache cares if a file has changed
        /// </summary>
        /// <param name="pFrn"></param>
        /// <returns></returns>
        public bool DoICare(Guid pFrn)
        {
            bool Result = false;
            CacheEntry item;


            // determine whether we are caching the FRN requested and it is watched. If so set result to true
            if (mCache.TryGetValue(pFrn, out item))
            {
                // Only a positive watch count means cared for; unknown FRNs and zero counts both
                // give false.
                if (item.NumberOfStreamsWatching > 0)
                {
                    Result = true;
                }
            }

            return Result;
        }

        /// <summary>
        /// Determines if the directory map cache cares if a file has changed
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool DoICare(string path)
        {
            bool Result = false;

            // The path must match a reverse key apart from case; unlike FilePathToFRN, no trailing
            // backslash is trimmed here.
            Guid item = Guid.Empty;
            
            // determine whether we know the filepath we are checking. If so 
            //  check whether its FRN is being watched
            if (mReverseCache.TryGetValue(path, out item))
            {
                Result = this.DoICare(item);
            }

            return Result;
        }

        /// <summary>
        /// Gets the FRN based on a certain file path
        /// </summary>
        /// <param name="filepath">file path(string value)</param>
        /// <returns>FRN of the file path</returns>
        public Guid FilePathToFRN(string filepath)
        {
            // Keys are names joined by single backslashes with none at the end, so "E:\Music\" is
            // looked up as "E:\Music".
            filepath = filepath.TrimEnd('\\');

            //default value of Guid.Empty is returned
            Guid toReturn = Guid.Empty;

            Guid result = Guid.Empty;
            // gets the FRN from the ReverseCache
            if (mReverseCache.TryGetValue(filepath, out result))
            {
                toReturn = result;
            }

            // Guid.Empty means the path is not cached; MapDirectory then finds no entry and only
            // logs a warning.
            return toReturn;
        }

        /// <summary>
        /// Adds a Cache entry to the Cache Dictionary
        /// NOTE: only adds to Cache not ReverseCache
        /// </summary>
        /// <param name="item">Cache Entry</param>
        public void AddEntry(CacheEntry item)
        {
            // attempts to add the item to the cache dictionary
            mCache.TryAdd(item.FileReferenceNumber, item);

            // determines whether the cache contains the parent folder. If so
            // add it to the Parent Children
            if (mCache.ContainsKey(item.ParentFileReferenceNumber))
                mCache[item.ParentFileReferenceNumber].AddChild(item.FileReferenceNumber);
        }

        /// <summary>
        /// Adds a cache entry to both the Cache Dictionary and ReverseLookup Dictionary
        /// </summary>
        /// <param name="item">CacheEntry</param>
        public void AddEntryWithReverseLookup(CacheEntry item)
        {
            // add the entry to just the Cache Dictionary
            AddEntry(item);

            // builds the path to the directory map cache entry
            string path = this.BuildPath(item);

            // add the entry to the ReverseLookup
            mReverseCache.TryAdd(path, item.FileReferenceNumber);
        }

        /// <summary>
        /// Changes an entry (file) in the NTFS 
        /// </summary>
        /// <param name="frn">File Reference number of the entry</param>
        /// <param name="newParentFrn">File Reference number of the new parent entry</param>
        /// <param name="oldParentFrn">File Reference number of the old parent entry</param>
        /// <param name="newName">name of the entry</param>
        public void ChangeEntry(
            Guid frn,
            Guid newParentFrn,
            Guid oldParentFrn,
            string newName)
        {

// determine whether the cache contains the frn provided
            if (mCache.ContainsKey(frn))
            {
                // When the parent changes, both parents must be cached, since the indexer throws
                // KeyNotFoundException for a missing key.
                string key = string.Empty;

                // if the old and new parent frn's are different 
                if (oldParentFrn != newParentFrn)
                {
                    // remove the child based on old FRN
                    mCache[oldParentFrn].RemoveChild(frn);
                    // add the child based on the new FRN
                    mCache[newParentFrn].AddChild(frn);

                }
                // Order matters: the old path has to be removed before the name and parent change,
                // because it is rebuilt from the entry as it currently stands.
                Guid removed = Guid.Empty;

                // attempt to build the old path of the entry
                if (this.TryBuildPath(frn, out key))
                {
                    mReverseCache.TryRemove(key, out removed);
                    this.UpdateDescendantKeys(frn, false);
                }
                // FileReferenceNumber will stay the same -- unless a file delete occurs minor possible issue
                mCache[frn].ParentFileReferenceNumber = newParentFrn; // may have changed due to the file/folder being moved
                mCache[frn].Name = newName;

                key = string.Empty;
                if (this.TryBuildPath(frn, out key))
                {
                    // TryAdd leaves an existing mapping in place if another FRN already owns the
                    // new path.
                    mReverseCache.TryAdd(key, frn);
                    this.UpdateDescendantKeys(frn, true);
                }
            }
        }

        /// <summary>
        /// Removes a File or Directory from the directory cache
        /// </summary>
        /// <param name="frn">file reference number of a file to remove</param>
        public void Remove(Guid frn)
        {
            try
            {
                string path;

                // An FRN that is not cached is ignored apart from the warning TryBuildPath logs.
                // The path is built first because it needs the entry and its ancestors still
                // cached.
                if (this.TryBuildPath(frn, out path))
                {
                    // get the parent frn of the file/folder
                    Guid parent = mCache[frn].ParentFileReferenceNumber;
                    // if the cache contains the parent, remove the file/folder from the parents children
                    if (mCache.ContainsKey(parent))
                        mCache[parent].RemoveChild(frn);

                    Guid removed;

                    // try to remove file reference(FRN) from the reverse cache
                    mReverseCache.TryRemove(path, out removed);

                    CacheEntry removedCacheEntry;
                    // Attempt to remove the object from the Cache Dictionary
                    mCache.TryRemove(frn, out removedCacheEntry);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failed removal does not reach the
                // caller.
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Attempts to build the file path of a cache entry
        /// </summary>
        /// <param name="frn">The Cache entry to build the path out of</param>
        /// <param name="path">The returning path of the cache entry</param>
        /// <returns>true if the cache entry is actually in the cache</returns>
        public bool TryBuildPath(Guid frn, out string path)
        {
            path = null;

            CacheEntry entry;

            if (mCache.TryGetValue(frn, out entry))
            {
                path = this.BuildPath(entry);
                return true;
            }
            else
                LOG.Warn(string.Format("Unable to build path - couldn't locate FileReferenceNumber ({0}) in DirectoryCacheMap", frn.ToString())); 

            return false;
        }

        /// <summary>
        /// Gets the count of the Cache Dictionary
        /// </summary>
        /// <returns>Number of primary Cache entries</returns>
        public int CacheCount()
        {
            return this.mCache.Count;
        }

        /// <summary>
        /// Gets the count of the Reverse Look Up Dictionary
        /// </summary>
        /// <returns>Number of keys in Reverse Look Up Dictionary</returns>
        public int ReverseLookupCount()
        {
            return this.mReverseCache.Count;
        }

        /// <summary>
        /// Counts one more watch request on a folder; with subPaths every descendant's count rises
        /// too. A path missing from the reverse map resolves to Guid.Empty and is only logged.
        /// </summary>
        public void MapDirectory(string path, bool subPaths)
        {
            string key = path.TrimEnd('\\');

            LOG.DebugFormat("MapDirectory Path - {0}, SubPaths - {1}", key, subPaths ? "true" : "false"); //subPaths are which should be traversed or not

            // returns the File Reference Number associated with the file path
            Guid FrnKey = FilePathToFRN(key);

            LOG.DebugFormat("FRN from filepath {0}", FrnKey);

            this.MapDirectory(FrnKey, subPaths);
        }

        /// <summary>
        /// Must mirror an earlier MapDirectory call with the same subPaths value, or the counts
        /// drift from the number of open requests.
        /// </summary>
        public void UnMapDirectory(string path, bool subPaths)
        {
            string key = path.TrimEnd('\\');

            LOG.DebugFormat("UnMap Path - {0}, SubPaths - {1}", key, subPaths ? "true" : "false");

            Guid FrnKey = FilePathToFRN(key);

            this.Unmap(FrnKey, subPaths);
        }

        private void MapDirectory(Guid frn, bool mapSubDirectories)
        {
            // Determines whether the cache contains the FRN provided 
            LOG.DebugFormat("Checking to see if mCache contains FRN, {0}", frn);

            // if the cache 
            if (mCache.ContainsKey(frn))
            {
                LOG.DebugFormat("FRN existed in mCache, {0}", frn);

                // increases the number of stream watching
                mCache[frn].AddStreamID();

                // if map sub directories is passed into this function, proceed to mape all of the children.
                if (mapSubDirectories)
                {
                    LOG.DebugFormat("Mapping subdirectories, {0}", frn);
                    // The folder's own count was raised just above; MapSubDirectories raises only
                    // descendants, so the folder is not counted twice.
                    MapSubDirectories(frn);
                }
            }
            else
            {
                LOG.WarnFormat("FRN Did not exist in mCache");
            }
        }

        /// <summary>
        /// Maps the sub directories of a file file path
        /// </summary>
        /// <param name="pFrn">Parent FRN</param>
        private void MapSubDirectories(Guid pFrn)
        {
            LOG.DebugFormat("Checking mcache for parent frn {0}", pFrn);

            // determine if the cache contains the parent
            if (mCache.ContainsKey(pFrn))
            {
                // try to get the cached entry
                CacheEntry entry = mCache[pFrn];

                LOG.DebugFormat("Getting all children from {0}", pFrn);
                // iterate though  the children of the parent
                foreach (Guid child in entry.Children())
                {
                    // Each child must be cached, since the indexer below throws for a missing key.
                    // Recursion depth equals the depth of the folder tree.
                    LOG.DebugFormat("Adding child as reference", child);

                    // increment the streamID BUT ONLY FOR THE CHILDREN
                    mCache[child].AddStreamID();

                    // recurssivly call this function to add CIDs to all of the children/decendants
                    MapSubDirectories(child);
                }
            }
        }

        /// <summary>
        /// Does an unmap of the directory and optionally its sub directories
        /// </summary>
        /// <param name="frn"></param>
        /// <param name="subPaths"></param>
        private void Unmap(Guid frn, bool subPaths)
        {
            if (mCache.ContainsKey(frn))
            {
                mCache[frn].RemoveStreamID();

                if (subPaths)
                {
                    UnmapSubPaths(frn);
                }
            }
        }

        /// <summary>
        /// Does an UMap of all of the sub paths
        /// </summary>
        /// <param name="pFrn"></param>
        private void UnmapSubPaths(Guid pFrn)
        {
            if (mCache.ContainsKey(pFrn))
            {
                foreach (Guid child in mCache[pFrn].Children())
                {
                    // Lowers each descendant once per call, matching the single increment
                    // MapSubDirectories gave it.
                    mCache[child].RemoveStreamID();
                    UnmapSubPaths(child);
                }
            }
        }

        /// <summary>
        /// Removes or adds the reverse keys of every cached descendant of an entry
        /// </summary>
        /// <param name="pFrn">Parent FRN</param>
        /// <param name="add">true to add the current paths, false to remove them</param>
        private void UpdateDescendantKeys(Guid pFrn, bool add)
        {
            foreach (Guid child in mCache[pFrn].Children())
            {
                string childKey;
                if (this.TryBuildPath(child, out childKey))
                {
                    Guid childRemoved;
                    if (add)
                        mReverseCache.TryAdd(childKey, child);
                    else
                        mReverseCache.TryRemove(childKey, out childRemoved);
                    UpdateDescendantKeys(child, add);
                }
            }
        }

        /// <summary>
        /// Builds a Directory Path
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string BuildPath(CacheEntry entry)
        {
            // holds the building path
            string path = string.Empty;

            // recursively buildatath
            BuildPathImpl(entry, ref path);

            // return path
            return path;
        }

        /// <summary>
        /// Recursion function for Building the actual file path for a cache entry
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="path"></param>
        private void BuildPathImpl(CacheEntry entry, ref string path)
        {
            // determine if the string passed in for the path hasn't been initialized
            if (path == string.Empty)
            {
                // The first call supplies the entry's own name and each parent is put in front.
                // For E: > Music > Rock the calls give Rock, Music\Rock, then E:\Music\Rock.
                path = entry.Name;
            }
            else
            {
                path = string.Format(@"{0}\{1}", entry.Name, path);
            }

            // recurse into the parent when it is known
            if (!entry.ParentFileReferenceNumber.Equals(Guid.Empty)
                && mCache.ContainsKey(entry.ParentFileReferenceNumber))
            {
                // Stops at a parent that is Guid.Empty or not cached. Parent links must not form a
                // cycle, or this recursion never ends.
                BuildPathImpl(mCache[entry.ParentFileReferenceNumber], ref path);
            }
        }
    }
}
