namespace Avail.Stream.NTFS.Windows
{
    /// <summary>
    /// One change journal record with its file name, and what its attributes and reason flags say.
    /// </summary>
    internal class USN_RECORD
    {
        public USN_RECORD_V3 Record { get; private set; }

        public string FileName { get; private set; }

        public USN_RECORD(USN_RECORD_V3 record, string fileName)
        {
            Record = record;
            FileName = fileName;
        }

        public bool IsDirectory => (Record.FileAttributes & Kernel32.FILE_ATTRIBUTE_DIRECTORY) != 0;

        public bool IsHidden => (Record.FileAttributes & Kernel32.FILE_ATTRIBUTE_HIDDEN) != 0;

        /// <summary>
        /// The last record of one open-change-close of the file, carrying all its reasons.
        /// </summary>
        public bool IsJournalClose => (Record.Reason & Kernel32.USN_REASON_CLOSE) != 0;

        public bool IsCreate => (Record.Reason & Kernel32.USN_REASON_FILE_CREATE) != 0;

        public bool IsDelete => (Record.Reason & Kernel32.USN_REASON_FILE_DELETE) != 0;

        public bool IsRenameOldName => (Record.Reason & Kernel32.USN_REASON_RENAME_OLD_NAME) != 0;

        public bool IsRenameNewName => (Record.Reason & Kernel32.USN_REASON_RENAME_NEW_NAME) != 0;

        /// <summary>
        /// The file's data was overwritten, extended or truncated.
        /// </summary>
        public bool IsModify => (Record.Reason & (Kernel32.USN_REASON_DATA_OVERWRITE | Kernel32.USN_REASON_DATA_EXTEND | Kernel32.USN_REASON_DATA_TRUNCATION)) != 0;
    }
}
