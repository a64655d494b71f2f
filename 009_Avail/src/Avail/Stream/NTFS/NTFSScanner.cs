using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avail.Stream.NTFS.Windows;
using Avail.Stream.Infrastructure;
using Common.Logging;
using System.Diagnostics;
using AVAIL.Infrastructure;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Recursively scans the directory inital directory map cache.
    /// </summary>
    internal class NTFSScanner : INTFSScanner
    {
        /// <summary>
        /// ScanLOG and StartupLOG are shared by all scanner instances.
        /// </summary>
        private static readonly ILog ScanLOG = LogManager.GetLogger("Scanner");
        private static readonly ILog StartupLOG = LogManager.GetLogger("StreamStartup");

        /// <summary>
        /// Translation Interface for creating a path from an FRN
        /// </summary>
        private IDirectoryMapCache mDirectoryMapCache;

        /// <summary>
        /// The USN Journal Operator
        /// </summary>
        private UsnJournalOperator mUsnJournalOperator;

        /// <summary>
        /// Occurs when [on create].
        /// </summary>
        public event FileSystemWatcherEventHandler OnCreate;

        /// <summary>
        /// Initializes a new instance of the <see cref="NTFSScanner"/> class.
        /// </summary>
        /// <param name="directoryMapCache">The directory cache.</param>
        /// <param name="usnJournalOperator">The USN journal change logger.</param>
        public NTFSScanner(IDirectoryMapCache directoryMapCache, UsnJournalOperator usnJournalOperator)
        {
            this.mDirectoryMapCache = directoryMapCache;
            this.mUsnJournalOperator = usnJournalOperator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NTFSScanner"/> class.
        /// </summary>
        public NTFSScanner()
        {

        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Init()
        {
            StartupLOG.DebugFormat("-- Attempting to initialize the Scanner...");

            this.mUsnJournalOperator.Init(this.Process);

            StartupLOG.DebugFormat("-- Finished initializing the Scanner.");
        }

        /// <summary>
        /// Enumerates the journal and dumps all directories for creating the directory cache.
        /// </summary>
        public void Scan()
        {
            // Every directory on the volume is added to the map while the drive is enumerated; the
            // reverse lookup and child mapping below rely on this full set, so they must run after
            // it.
            mUsnJournalOperator.EnumerateDrive(Process);

            var cacheCount = mDirectoryMapCache.CacheCount();
            if (cacheCount > 0)
            {
                ScanLOG.DebugFormat("DirectoryMapCache: {0} Cache entries recorded (Volume {1})", cacheCount, mUsnJournalOperator.mUsnVolume);
            }
            else
            {
                ScanLOG.WarnFormat("DirectoryMapCache: {0} Cache entries recorded (Volume {1})", cacheCount, mUsnJournalOperator.mUsnVolume);
            }

            //perform some cleanup to finish the scan...
            mDirectoryMapCache.BuildReverseLookup();
            var reverseCount = mDirectoryMapCache.ReverseLookupCount();

            // This tests cacheCount, not reverseCount, so the warning follows the forward cache
            // being empty.
            if (cacheCount > 0)
            {
                ScanLOG.DebugFormat("DirectoryMapCache: {0} Reverse Cache entries recorded (Volume {1})", reverseCount, mUsnJournalOperator.mUsnVolume);
            }
            else
            {
                ScanLOG.WarnFormat("DirectoryMapCache: {0} Reverse Cache entries recorded (Volume {1})", reverseCount, mUsnJournalOperator.mUsnVolume);
            }

            this.mDirectoryMapCache.MapChildren();

        }

        /// <summary>
        /// Recursive folder scan for cache creasion.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="subPaths">if set to <c>true</c> [sub paths].</param>
        public void ScanFolderCreate(string folder, bool subPaths)
        {
            // Files are yielded lazily, so OnCreate handlers run while the folder walk is still
            // going on.
            foreach (FileInfo fi in GetFiles(new DirectoryInfo(folder), subPaths))
            {
                //format our output
                if (ShouldInvoke(fi))
                {
                    FileSystemWatcherEventArgs f = new FileSystemWatcherEventArgs(
                        FileSystemWatcherChangeType.Created, fi.Directory.FullName, fi.Name, false
                        );

                    this.OnCreate?.Invoke(this, f);
                }
            }
        }

        /// <summary>
        /// Recursively Gets the files in the directory.
        /// Ignores Hidden folders.
        /// Ignores Hidden files.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="subPaths">if set to <c>false</c> only the root's own files are listed.</param>
        /// <returns></returns>
        private static IEnumerable<FileInfo> GetFiles(DirectoryInfo root, bool subPaths)
        {
            //Queue of folders to recurse.
            Queue<DirectoryInfo> pending = new Queue<DirectoryInfo>();

            //add the root folder, and process until there are no more folders to recurse
            pending.Enqueue(root);
            // The walk is breadth first, using a queue rather than recursion, so deep folder trees
            // cannot overflow the call stack.
            while (pending.Count != 0)
            {
                DirectoryInfo current = pending.Dequeue();
                ScanLOG.DebugFormat("--- Scanning Folder: {0}", current.FullName);

                DirectoryInfo[] dirs = null;
                try
                {
                    dirs = current.GetDirectories("*", SearchOption.TopDirectoryOnly);
                    foreach (DirectoryInfo dir in subPaths ? dirs : new DirectoryInfo[0])
                    {
                        //add our subdirectories that we can see
                        if (dir.IsWithinLimits())
                        {
                            ScanLOG.DebugFormat("---- Found Subdirectory & Marked for Scanning: {0}", dir.FullName);
                            pending.Enqueue(dir);
                        }
                        else
                        {
                            ScanLOG.WarnFormat("PathIsTooLong or Hidden {0}", dir.FullName);
                        }
                    }
                }
                catch (Exception e)
                {
                    ScanLOG.ErrorFormat("Exception Retrieving Subdirectories for Scanning: {0}", current.FullName);
                    ScanLOG.Debug(e.Message);
                }

                // Files are listed only when the subfolders could be listed; a folder that cannot
                // be read gives no files. A GetFiles failure is logged and the folder gives no
                // files.
                if (dirs != null)
                {
                    //add our files that we can see
                    FileInfo[] files;
                    try
                    {
                        files = current.GetFiles();
                    }
                    catch (Exception e)
                    {
                        ScanLOG.ErrorFormat("Exception Retrieving Files for Scanning: {0}", current.FullName);
                        ScanLOG.Debug(e.Message);
                        files = new FileInfo[0];
                    }

                    foreach (FileInfo file in files)
                    {
                        if (file.IsWithinLimits())
                        {
                            yield return file;
                        }
                        else
                        {
                            ScanLOG.WarnFormat("PathIsTooLong {0}", file.FullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the events should be invoked.
        /// </summary>
        /// <param name="fi">The fi.</param>
        /// <returns></returns>
        private bool ShouldInvoke(FileInfo fi)
        {
            bool retVal = false;
            var hidden = (fi.Attributes & FileAttributes.Hidden);

            // 260 characters is the classic Windows MAX_PATH; full names of 260 or more are
            // skipped.
            if (hidden == 0 && fi.FullName.Length < 260)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// This is the action that is performed on each usn that is identified during enumerating the MFT.
        /// </summary>
        /// <param name="usnRecord">The usn record.</param>
        private void Process(USN_RECORD usnRecord)
        {
            USN_RECORD_V3 record = usnRecord.Record;

            // Only directories go into the map; files are not stored here.
            if (usnRecord.IsDirectory)
            {
                mDirectoryMapCache.AddEntry(new CacheEntry(record.ParentFileReferenceNumber, record.FileReferenceNumber, usnRecord.FileName));
            }
        }
    }
}
