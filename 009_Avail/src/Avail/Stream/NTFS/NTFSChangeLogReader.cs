using System;
using System.Collections.Generic;
using System.Linq;
using Avail.Stream.Infrastructure;
using Avail.Stream.NTFS.Windows;
using Common.Logging;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Enumerates/identifies changed files on an NTFS volume by reading the change journal
    /// </summary>
    internal class NTFSChangeLogReader : INTFSChangeLogReader
    {
        private static readonly ILog ReadJournalLOG = LogManager.GetLogger("ReadJournal");
        private static readonly ILog StartupLOG = LogManager.GetLogger("StreamStartup");

        private const string THUMBS_DB = "Thumbs.db";

        private UsnJournalOperator mUsnJournalOperator;

        /// <summary>
        /// Gets or sets the directory cache.
        /// </summary>
        /// <value>
        /// The directory cache.
        /// </value>
        private IDirectoryMapCache mDirectoryMapCache { get; set; }

        /// <summary>
        /// Occurs when [on create].
        /// </summary>
        public event FileSystemWatcherEventHandler OnCreate;

        /// <summary>
        /// Occurs when [on delete].
        /// </summary>
        public event FileSystemWatcherEventHandler OnDelete;
        /// <summary>
        /// Occurs when [on modify].
        /// </summary>
        public event FileSystemWatcherEventHandler OnModify;
        /// <summary>
        /// Occurs when [on rename].
        /// </summary>
        public event FileSystemWatcherRenameEventHandler OnRename;

        #region Queues and Stacks to Manage reading the records

        /// <summary>
        /// The record stack
        /// </summary>
        private Stack<USN_RECORD> mRecordStack;
        /// <summary>
        /// The record stack temporary
        /// </summary>
        private Stack<USN_RECORD> mRecordStackTemp;
        /// <summary>
        /// The processing queue
        /// </summary>
        private Queue<USN_RECORD> mProcessingQueue;

        #endregion

        /// <summary>
        /// FRN for the most recent rename
        /// </summary>
        private FILE_ID_128 renameFRN;

        /// <summary>
        /// Initializes a new instance of the <see cref="NTFSChangeLogReader"/> class.
        /// </summary>
        /// <param name="map">The directory cache.</param>
        /// <param name="usnJournalOperator">The USN journal change logger.</param>
        public NTFSChangeLogReader(IDirectoryMapCache map, UsnJournalOperator usnJournalOperator)
        {
            mDirectoryMapCache = map;
            mUsnJournalOperator = usnJournalOperator;

            mRecordStack = new Stack<USN_RECORD>();
            mRecordStackTemp = new Stack<USN_RECORD>();
            mProcessingQueue = new Queue<USN_RECORD>();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Init()
        {
            StartupLOG.DebugFormat("-- Attempting to initialize the ChangeLogReader...");

            this.mUsnJournalOperator.Init(this.EnumerateRecordsWithParsing);

            StartupLOG.DebugFormat("-- Finished initializing the ChangeLogReader.");
        }

        /// <summary>
        /// Reads this instance.
        /// </summary>
        public void Read()
        {
            mUsnJournalOperator.ReadJournal(this.EnumerateRecordsWithParsing);
        }

        /// <summary>
        /// Filters journal entries and enumerates items of interest.
        /// Stores any USN record to the stack that it cares about.
        /// </summary>
        /// <param name="usnRecord">The USN record.</param>
        private void EnumerateRecordsWithParsing(USN_RECORD usnRecord)
        {
            ReadJournalLOG.DebugFormat("Parsing new USN Record {0}", usnRecord.FileName);

            try
            {
                var record = usnRecord.Record;

                ReadJournalLOG.DebugFormat("Checking isDirectory {0} && isJournalClose {1}", usnRecord.IsDirectory, usnRecord.IsJournalClose);

                // Only the closing record of a directory create or delete touches the map, so a
                // directory is added or removed once per operation, not once per journal reason
                // bit.
                if (usnRecord.IsDirectory && usnRecord.IsJournalClose)
                {
                    ReadJournalLOG.DebugFormat("Checking directory isCreate {0}", usnRecord.IsCreate);

                    if (usnRecord.IsCreate)
                    {
                        ReadJournalLOG.DebugFormat("Directory Created '{0}'", usnRecord.FileName);

                        mDirectoryMapCache.AddEntryWithReverseLookup(new CacheEntry(record.ParentFileReferenceNumber, record.FileReferenceNumber, usnRecord.FileName));
                    }
                    else if (usnRecord.IsDelete)
                    {
                        ReadJournalLOG.Debug("Directory Deleted");

                        mDirectoryMapCache.Remove(record.FileReferenceNumber);
                    }
                }

                ReadJournalLOG.DebugFormat("Checking usn isRenameOld {0}", usnRecord.IsRenameOldName);
                // The old-name half of a rename is remembered by file reference number so that the
                // new-name half is kept even when its new parent folder is not watched.
                if (usnRecord.IsRenameOldName)
                {
                    this.renameFRN = record.FileReferenceNumber;
                }

                // A record whose file is already on the stack is always kept, even if it would now
                // fail the filters, so that every step of one file's change reaches ParseStack
                // together.
                bool inProcess = mRecordStack.FirstOrDefault(x => { return x.Record.FileReferenceNumber.Equals(record.FileReferenceNumber); }) != null;
                ReadJournalLOG.DebugFormat("Checking if we care about this record... {0}", usnRecord.IsCreate);
                ReadJournalLOG.DebugFormat("Checking usn alreadyInProcess {0}", inProcess);
                ReadJournalLOG.DebugFormat("Checking usn ShouldTrack(usn) {0}", this.ShouldTrack(usnRecord));
                ReadJournalLOG.DebugFormat("Checking usn DoICare parentFRN {0}, {1}", mDirectoryMapCache.DoICare(record.ParentFileReferenceNumber), record.ParentFileReferenceNumber);
                ReadJournalLOG.DebugFormat("Checking usn equals renameFRN {0}", record.FileReferenceNumber.Equals(this.renameFRN));
                // A record is kept if its file is already on the stack, or if it passes
                // ShouldTrack and either sits in a watched folder or is the file of the most
                // recent rename.
                if (inProcess
                    || ((this.ShouldTrack(usnRecord))
                    && (mDirectoryMapCache.DoICare(record.ParentFileReferenceNumber) || record.FileReferenceNumber.Equals(this.renameFRN))))
                {
                    mRecordStack.Push(new USN_RECORD(record, usnRecord.FileName));
                    ReadJournalLOG.Debug(usnRecord.FileName);

                    ReadJournalLOG.DebugFormat("Checking for JournalClose to parse and process the current stack {0}", usnRecord.IsJournalClose);

                    // Records build up on the stack until the file's journal close record arrives;
                    // only then are that file's records drained and turned into events.
                    if (usnRecord.IsJournalClose)
                    {
                        ParseStack();

                        ProcessQueue(usnRecord.FileName);
                    }
                }
                else
                {
                    ReadJournalLOG.DebugFormat("We do not care {0}", usnRecord.FileName);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed here, so one bad record never stops the
                // journal read; records already pushed stay on the stack.
                ReadJournalLOG.ErrorFormat("Failed to enumerate and parse change journal records for volume's agent ({0})", mUsnJournalOperator.mUsnVolume);
                ReadJournalLOG.Error(ex.Message);
            }
        }



        /// <summary>
        /// Determines whether [should track] [the specified usn record].
        /// </summary>
        /// <param name="usnRecord">The usn record.</param>
        /// <returns>
        ///   <c>true</c> if [should track] [the specified usn record]; otherwise, <c>false</c>.
        /// </returns>
        private bool ShouldTrack(USN_RECORD usnRecord)
        {
            bool shouldProcess = false;

            //Hidden items are not tracked
            bool hidden = usnRecord.IsHidden;

            //Deal with File Creations Here!  Not Thumbs.db
            bool thumbs = (usnRecord.FileName == THUMBS_DB);

            if (!hidden && !thumbs)
            {
                bool is_dir = usnRecord.IsDirectory;
                // Files always pass; a directory passes unless it is a create that has not reached
                // its journal close record, so a half-finished folder create is held back.
                if (!is_dir || (is_dir && (!usnRecord.IsCreate) || (usnRecord.IsJournalClose)))
                {
                    shouldProcess = true;
                }
            }

            return shouldProcess;
        }

        /// <summary>
        /// Parses the stack to add everything to the appropriate queues.
        /// </summary>
        private void ParseStack()
        {
            ReadJournalLOG.Debug("Parsing the stack, preparing to process...");

            //pop the first one off
            USN_RECORD currentRecord = mRecordStack.Pop();
            // The record that triggered the parse is always the top of the stack, so its file
            // reference number picks which records are drained.
            mProcessingQueue.Enqueue(currentRecord);

            //save the data to a variable to use for comparison
            FILE_ID_128 current_frn = currentRecord.Record.FileReferenceNumber;

            //as long as there is more on the stack
            while (mRecordStack.Count > 0)
            {
                //get the record in question
                currentRecord = mRecordStack.Pop();
                var record = currentRecord.Record;

                // Matching records go to the queue newest first, because they are popped from the
                // stack.
                if (record.FileReferenceNumber.Equals(current_frn))
                {
                    //a record that matches the current FileReferenceNumber, enqueue it so that it is processed.
                    mProcessingQueue.Enqueue(currentRecord);
                }
                else
                {
                    //record that does NOT match the current FRN, move it to a temp stack until we get done.
                    this.mRecordStackTemp.Push(currentRecord);
                }
            }

            //clean up the temp stack by feeding the records back into the record reack
            while (mRecordStackTemp.Count > 0)
            {
                // Unrelated records are pushed back in their old order, so other files' pending
                // records survive for their own close record.
                mRecordStack.Push(mRecordStackTemp.Pop());
            }
        }

        /// <summary>
        /// Processes the queue.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        private void ProcessQueue(string fileName)
        {
            ReadJournalLOG.Debug("Processing the queue...");

            try
            {
                while (mProcessingQueue.Count > 0)
                {
                    USN_RECORD currentRecord = mProcessingQueue.Dequeue();

                    //Prioritize RenameNew and Delete over modify since they will more likely be paired with modify for a file.
                    if (currentRecord.IsCreate)
                    {
                        ProcessCreate(currentRecord);
                    }
                    else if (currentRecord.IsRenameNewName)
                    {
                        // The saved rename is cleared before the pair is handled, so later records
                        // of that file are no longer kept just because of the rename.
                        renameFRN = Guid.Empty;
                        // ProcessMoveOrRename drains the rest of the queue, so this loop ends
                        // after the rename.
                        ProcessMoveOrRename();
                    }
                    else if (currentRecord.IsDelete)
                    {
                        ProcessDelete(currentRecord);
                    }
                    else if (currentRecord.IsModify)
                    {
                        ProcessModify(currentRecord);
                    }
                }

            }
            catch (Exception ex)
            {
                ReadJournalLOG.Error(ex);
            }
            finally
            {
                // The queue is always emptied, even after an exception, so leftover records never
                // leak into the next file's processing.
                mProcessingQueue.Clear();
            }
        }


        /// <summary>
        /// Processes the move or rename which is paired in teh change journal.
        /// </summary>
        private void ProcessMoveOrRename()
        {
            USN_RECORD rnNew = null;
            USN_RECORD rnOld = null;
            string fullPath;
            string oldFullPath;

            //enumerate the queue to retrieve the pair if it exists.
            while (mProcessingQueue.Count > 0)
            {
                USN_RECORD currentRecord = mProcessingQueue.Dequeue();
                if (currentRecord.IsRenameNewName)
                    rnNew = currentRecord;
                else if (currentRecord.IsRenameOldName)
                    rnOld = currentRecord;
            }

            // The directory map is updated before any path is built, so the new parent is already
            // in place when the paths are resolved.
            if (rnNew.IsDirectory)
            {
                ReadJournalLOG.DebugFormat("Directory Renamed or Deleted '{0}'", rnNew.FileName);

                mDirectoryMapCache.ChangeEntry(
                    rnNew.Record.FileReferenceNumber,
                    rnNew.Record.ParentFileReferenceNumber,
                    rnOld.Record.ParentFileReferenceNumber,
                    rnNew.FileName);
            }

            if (!mDirectoryMapCache.TryBuildPath(rnNew.Record.ParentFileReferenceNumber, out fullPath))
            {
                throw new Exception(string.Format("Error Creating path for File: {0} , {1}", rnNew.Record.FileReferenceNumber, rnNew.FileName));
            }

            if (!mDirectoryMapCache.TryBuildPath(rnOld.Record.ParentFileReferenceNumber, out oldFullPath))
            {
                throw new Exception(string.Format("Error Creating path for File: {0} , {1}", rnOld.Record.FileReferenceNumber, rnOld.FileName));
            }

            // An event is raised when either end of the move is in a watched folder, so moves into
            // or out of watched folders are reported as well.
            if (mDirectoryMapCache.DoICare(rnNew.Record.ParentFileReferenceNumber)
                || mDirectoryMapCache.DoICare(rnOld.Record.ParentFileReferenceNumber))
            {
                if (IsValidFullPath(oldFullPath, rnOld.FileName) && IsValidFullPath(fullPath, rnNew.FileName))
                {
                    ReadJournalLOG.DebugFormat("\t Directory Moved or Renamed");

                    FileSystemWatcherRenameEventArgs args =
                        new FileSystemWatcherRenameEventArgs(fullPath, rnNew.FileName, oldFullPath, rnOld.FileName, rnNew.IsDirectory);

                    this.OnRename?.Invoke(this, args);
                }
                else if (!IsValidFullPath(oldFullPath, rnOld.FileName) && IsValidFullPath(fullPath, rnNew.FileName))
                {
                    ReadJournalLOG.Debug("\t Directory Moved or Renamed converted to a Create");

                    FileSystemWatcherEventArgs args =
                        new FileSystemWatcherEventArgs(FileSystemWatcherChangeType.Created, fullPath, rnNew.FileName, rnNew.IsDirectory);

                    this.OnCreate?.Invoke(this, args);
                }
                else if (IsValidFullPath(oldFullPath, rnOld.FileName) && !IsValidFullPath(fullPath, rnNew.FileName))
                {
                    ReadJournalLOG.Debug("\t Directory Moved or Renamed converted to a Delete.  Moving from valid to invalid directory");

                    FileSystemWatcherEventArgs args =
                        new FileSystemWatcherEventArgs(FileSystemWatcherChangeType.Deleted, oldFullPath, rnOld.FileName, rnOld.IsDirectory);

                    this.OnDelete?.Invoke(this, args);
                }
                else
                {
                    ReadJournalLOG.WarnFormat("PathIsTooLong during move or rename.  OldPath {0} \t NewPath {1}", oldFullPath + "\\" + rnOld.FileName, fullPath + "\\" + rnNew.FileName);
                }
            }
        }

        /// <summary>
        /// Processes the create.
        /// </summary>
        /// <param name="usnRecord">The usn record.</param>
        private void ProcessCreate(USN_RECORD usnRecord)
        {
            string fullPath;

            ReadJournalLOG.DebugFormat("File Created '{0}'", usnRecord.FileName);

            // Path building uses only the parent directory's reference number; if the parent is
            // missing from the map, an exception is thrown and ProcessQueue logs it.
            if (!mDirectoryMapCache.TryBuildPath(usnRecord.Record.ParentFileReferenceNumber, out fullPath))
            {
                throw new Exception(string.Format("Error Creating path for File: {0} , {1}", usnRecord.Record.FileReferenceNumber, usnRecord.FileName));
            }

            if (IsValidFullPath(fullPath, usnRecord.FileName))
            {
                //create the event parameters from what we know
                bool isDirectory = ((usnRecord.Record.FileAttributes & (uint)global::System.IO.FileAttributes.Directory) != 0);
                var args = new FileSystemWatcherEventArgs(FileSystemWatcherChangeType.Created, fullPath, usnRecord.FileName, isDirectory);

                this.OnCreate?.Invoke(this, args);
            }
            else
            {
                ReadJournalLOG.WarnFormat("PathIsTooLong {0}", fullPath + "\\" + usnRecord.FileName);
            }

        }

        /// <summary>
        /// Processes the delete.
        /// </summary>
        /// <param name="usnRecord">The usn record.</param>
        private void ProcessDelete(USN_RECORD usnRecord)
        {
            string fullPath;

            ReadJournalLOG.DebugFormat("File Deleted '{0}'", usnRecord.FileName);

            if (!mDirectoryMapCache.TryBuildPath(usnRecord.Record.ParentFileReferenceNumber, out fullPath))
            {
                throw new Exception(string.Format("Error Creating path for File: {0} , {1}", usnRecord.Record.FileReferenceNumber, usnRecord.FileName));
            }

            if (IsValidFullPath(fullPath, usnRecord.FileName))
            {
                //create the event parameters from what we know
                bool isDirectory = ((usnRecord.Record.FileAttributes & (uint)global::System.IO.FileAttributes.Directory) != 0);
                var args = new FileSystemWatcherEventArgs(FileSystemWatcherChangeType.Deleted, fullPath, usnRecord.FileName, isDirectory);

                this.OnDelete?.Invoke(this, args);
            }
            else
            {
                ReadJournalLOG.WarnFormat("PathIsTooLong {0}", fullPath + "\\" + usnRecord.FileName);
            }

        }

        /// <summary>
        /// Processes the modify.
        /// </summary>
        /// <param name="usnRecord">The usn record.</param>
        private void ProcessModify(USN_RECORD usnRecord)
        {
            string fullPath;

            ReadJournalLOG.DebugFormat("File Modified '{0}'", usnRecord.FileName);

            // Unlike create and delete, a modify is raised without the path length check.
            if (!mDirectoryMapCache.TryBuildPath(usnRecord.Record.ParentFileReferenceNumber, out fullPath))
            {
                throw new Exception(string.Format("Error Creating path for File: {0} , {1}", usnRecord.Record.FileReferenceNumber, usnRecord.FileName));
            }

            //create the event parameters from what we know
            bool isDirectory = ((usnRecord.Record.FileAttributes & (uint)global::System.IO.FileAttributes.Directory) != 0);
            var args = new FileSystemWatcherEventArgs(FileSystemWatcherChangeType.Changed, fullPath, usnRecord.FileName, isDirectory);

            this.OnModify?.Invoke(this, args);
        }

        private static bool IsValidFullPath(string directory, string fileName)
        {
            return global::System.IO.FileInfoExtension.IsWithinLimits(directory, fileName);
        }
    }
}
