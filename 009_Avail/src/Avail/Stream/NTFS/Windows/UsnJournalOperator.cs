using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Common.Logging;
using Microsoft.Win32.SafeHandles;

namespace Avail.Stream.NTFS.Windows
{
    /// <summary>
    /// Opens one NTFS volume's change journal (creating the journal when it is not active),
    /// enumerates the volume's records for the initial scan and reads the journal's new records.
    /// The scanner and the change log reader of a volume share one operator. Needs Windows and the
    /// right to open the volume. The derived classes supply the input blocks of the Windows version.
    /// </summary>
    internal abstract class UsnJournalOperator
    {
        private static readonly ILog LOG = LogManager.GetLogger(typeof(UsnJournalOperator));

        private const int BUFFER_SIZE = 64 * 1024;

        /// <summary>
        /// Journal size used when the journal has to be created: 32 MB, growing by 4 MB.
        /// </summary>
        private const ulong JOURNAL_MAXIMUM_SIZE = 0x2000000;
        private const ulong JOURNAL_ALLOCATION_DELTA = 0x400000;

        /// <summary>
        /// The volume as configured, e.g. "E:".
        /// </summary>
        public readonly string mUsnVolume;

        private readonly object mLocker = new object();
        private SafeFileHandle mVolumeHandle;
        private Kernel32.USN_JOURNAL_DATA_V0 mJournal;

        /// <summary>
        /// Where the next journal read starts.
        /// </summary>
        private long mNextUsn;

        protected UsnJournalOperator(string volume)
        {
            mUsnVolume = volume;
        }

        /// <summary>
        /// Input block of FSCTL_ENUM_USN_DATA: enumerate from the reference number up to highUsn.
        /// </summary>
        protected abstract object CreateEnumData(ulong startFileReferenceNumber, long highUsn);

        /// <summary>
        /// Input block of FSCTL_READ_USN_JOURNAL: every reason from startUsn on, without waiting.
        /// </summary>
        protected abstract object CreateReadData(long startUsn, ulong usnJournalId);

        /// <summary>
        /// Opens the volume and its journal on the first call; reading starts at the journal's end
        /// as it stood then. Each call then passes the records written since the last read to the
        /// handler, so a caller initialising later starts up to date.
        /// </summary>
        public void Init(Action<USN_RECORD> handler)
        {
            lock (mLocker)
            {
                if (mVolumeHandle == null)
                {
                    mVolumeHandle = Kernel32.CreateFile(@"\\.\" + mUsnVolume,
                        Kernel32.GENERIC_READ | Kernel32.GENERIC_WRITE,
                        Kernel32.FILE_SHARE_READ | Kernel32.FILE_SHARE_WRITE,
                        IntPtr.Zero, Kernel32.OPEN_EXISTING, 0, IntPtr.Zero);

                    if (mVolumeHandle.IsInvalid)
                    {
                        int error = Marshal.GetLastWin32Error();
                        mVolumeHandle = null;
                        throw new Win32Exception(error, string.Format("Unable to open volume {0}", mUsnVolume));
                    }

                    QueryJournal();
                    mNextUsn = mJournal.NextUsn;

                    LOG.DebugFormat("Opened the change journal of volume {0} (journal {1}, next USN {2})", mUsnVolume, mJournal.UsnJournalID, mNextUsn);
                }
            }

            ReadJournal(handler);
        }

        /// <summary>
        /// Passes every directory and file of the volume to the handler, the root first (named
        /// after the volume, with no parent), then the volume's records in reference number order.
        /// </summary>
        public void EnumerateDrive(Action<USN_RECORD> handler)
        {
            lock (mLocker)
            {
                handler(CreateRootRecord());

                IntPtr outBuffer = Marshal.AllocHGlobal(BUFFER_SIZE);
                try
                {
                    ulong startFileReferenceNumber = 0;
                    while (true)
                    {
                        int bytesReturned;
                        if (!Control(Kernel32.FSCTL_ENUM_USN_DATA, CreateEnumData(startFileReferenceNumber, mJournal.NextUsn), outBuffer, out bytesReturned))
                        {
                            int error = Marshal.GetLastWin32Error();
                            if (error == Kernel32.ERROR_HANDLE_EOF)
                                break;

                            throw new Win32Exception(error, string.Format("Unable to enumerate the records of volume {0}", mUsnVolume));
                        }

                        if (bytesReturned <= sizeof(ulong))
                            break;

                        // The buffer starts with the reference number to continue from.
                        startFileReferenceNumber = (ulong)Marshal.ReadInt64(outBuffer);
                        ParseRecords(outBuffer, bytesReturned, handler);
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(outBuffer);
                }
            }
        }

        /// <summary>
        /// Passes the records written since the last read to the handler. A failed read is logged
        /// and left for the next call; records lost to the journal's wrap are skipped.
        /// </summary>
        public void ReadJournal(Action<USN_RECORD> handler)
        {
            lock (mLocker)
            {
                IntPtr outBuffer = Marshal.AllocHGlobal(BUFFER_SIZE);
                try
                {
                    while (true)
                    {
                        int bytesReturned;
                        if (!Control(Kernel32.FSCTL_READ_USN_JOURNAL, CreateReadData(mNextUsn, mJournal.UsnJournalID), outBuffer, out bytesReturned))
                        {
                            int error = Marshal.GetLastWin32Error();
                            if (error == Kernel32.ERROR_JOURNAL_ENTRY_DELETED)
                            {
                                QueryJournal();
                                LOG.WarnFormat("Change journal records of volume {0} from USN {1} were overwritten; reading on from USN {2}", mUsnVolume, mNextUsn, mJournal.FirstUsn);
                                mNextUsn = mJournal.FirstUsn;
                                continue;
                            }

                            LOG.ErrorFormat("Unable to read the change journal of volume {0} (Windows Error: {1})", mUsnVolume, error);
                            return;
                        }

                        if (bytesReturned <= sizeof(long))
                            return;

                        // The buffer starts with the USN to continue from.
                        mNextUsn = Marshal.ReadInt64(outBuffer);
                        ParseRecords(outBuffer, bytesReturned, handler);
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(outBuffer);
                }
            }
        }

        /// <summary>
        /// Reads the journal's state, creating the journal first when the volume has none active.
        /// </summary>
        private void QueryJournal()
        {
            IntPtr outBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Kernel32.USN_JOURNAL_DATA_V0)));
            try
            {
                int bytesReturned;
                if (!Kernel32.DeviceIoControl(mVolumeHandle, Kernel32.FSCTL_QUERY_USN_JOURNAL, IntPtr.Zero, 0, outBuffer, Marshal.SizeOf(typeof(Kernel32.USN_JOURNAL_DATA_V0)), out bytesReturned, IntPtr.Zero))
                {
                    int error = Marshal.GetLastWin32Error();
                    if (error != Kernel32.ERROR_JOURNAL_NOT_ACTIVE)
                        throw new Win32Exception(error, string.Format("Unable to query the change journal of volume {0}", mUsnVolume));

                    LOG.InfoFormat("The change journal of volume {0} is not active; creating it", mUsnVolume);
                    var create = new Kernel32.CREATE_USN_JOURNAL_DATA { MaximumSize = JOURNAL_MAXIMUM_SIZE, AllocationDelta = JOURNAL_ALLOCATION_DELTA };
                    if (!Control(Kernel32.FSCTL_CREATE_USN_JOURNAL, create, IntPtr.Zero, out bytesReturned, 0))
                        throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Unable to create the change journal of volume {0}", mUsnVolume));

                    if (!Kernel32.DeviceIoControl(mVolumeHandle, Kernel32.FSCTL_QUERY_USN_JOURNAL, IntPtr.Zero, 0, outBuffer, Marshal.SizeOf(typeof(Kernel32.USN_JOURNAL_DATA_V0)), out bytesReturned, IntPtr.Zero))
                        throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Unable to query the change journal of volume {0}", mUsnVolume));
                }

                mJournal = (Kernel32.USN_JOURNAL_DATA_V0)Marshal.PtrToStructure(outBuffer, typeof(Kernel32.USN_JOURNAL_DATA_V0));
            }
            finally
            {
                Marshal.FreeHGlobal(outBuffer);
            }
        }

        /// <summary>
        /// The enumeration does not report the root folder, so it is made up from the root's own
        /// reference number.
        /// </summary>
        private USN_RECORD CreateRootRecord()
        {
            using (SafeFileHandle root = Kernel32.CreateFile(mUsnVolume + @"\", 0,
                Kernel32.FILE_SHARE_READ | Kernel32.FILE_SHARE_WRITE | Kernel32.FILE_SHARE_DELETE,
                IntPtr.Zero, Kernel32.OPEN_EXISTING, Kernel32.FILE_FLAG_BACKUP_SEMANTICS, IntPtr.Zero))
            {
                Kernel32.BY_HANDLE_FILE_INFORMATION info;
                if (root.IsInvalid || !Kernel32.GetFileInformationByHandle(root, out info))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), string.Format("Unable to read the root folder of volume {0}", mUsnVolume));

                var record = new USN_RECORD_V3
                {
                    MajorVersion = 3,
                    FileReferenceNumber = new FILE_ID_128(((ulong)info.FileIndexHigh << 32) | info.FileIndexLow, 0),
                    ParentFileReferenceNumber = new FILE_ID_128(0, 0),
                    FileAttributes = info.FileAttributes | Kernel32.FILE_ATTRIBUTE_DIRECTORY
                };

                return new USN_RECORD(record, mUsnVolume);
            }
        }

        /// <summary>
        /// Sends the input block to the volume and fills the output buffer.
        /// </summary>
        private bool Control(uint controlCode, object input, IntPtr outBuffer, out int bytesReturned, int outBufferSize = BUFFER_SIZE)
        {
            int inSize = Marshal.SizeOf(input);
            IntPtr inBuffer = Marshal.AllocHGlobal(inSize);
            try
            {
                Marshal.StructureToPtr(input, inBuffer, false);
                return Kernel32.DeviceIoControl(mVolumeHandle, controlCode, inBuffer, inSize, outBuffer, outBufferSize, out bytesReturned, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeHGlobal(inBuffer);
            }
        }

        /// <summary>
        /// Walks the records after the buffer's leading 8 bytes; version 2 records (64-bit
        /// reference numbers) are widened to version 3.
        /// </summary>
        private static void ParseRecords(IntPtr buffer, int bytesReturned, Action<USN_RECORD> handler)
        {
            int offset = sizeof(long);
            while (offset < bytesReturned)
            {
                IntPtr ptr = IntPtr.Add(buffer, offset);
                var record = new USN_RECORD_V3
                {
                    RecordLength = (uint)Marshal.ReadInt32(ptr, 0),
                    MajorVersion = (ushort)Marshal.ReadInt16(ptr, 4),
                    MinorVersion = (ushort)Marshal.ReadInt16(ptr, 6)
                };

                if (record.RecordLength == 0)
                    break;

                if (record.MajorVersion == 2)
                {
                    record.FileReferenceNumber = new FILE_ID_128((ulong)Marshal.ReadInt64(ptr, 8), 0);
                    record.ParentFileReferenceNumber = new FILE_ID_128((ulong)Marshal.ReadInt64(ptr, 16), 0);
                    record.Usn = Marshal.ReadInt64(ptr, 24);
                    record.TimeStamp = Marshal.ReadInt64(ptr, 32);
                    record.Reason = (uint)Marshal.ReadInt32(ptr, 40);
                    record.SourceInfo = (uint)Marshal.ReadInt32(ptr, 44);
                    record.SecurityId = (uint)Marshal.ReadInt32(ptr, 48);
                    record.FileAttributes = (uint)Marshal.ReadInt32(ptr, 52);
                    record.FileNameLength = (ushort)Marshal.ReadInt16(ptr, 56);
                    record.FileNameOffset = (ushort)Marshal.ReadInt16(ptr, 58);
                }
                else if (record.MajorVersion == 3)
                {
                    record.FileReferenceNumber = new FILE_ID_128((ulong)Marshal.ReadInt64(ptr, 8), (ulong)Marshal.ReadInt64(ptr, 16));
                    record.ParentFileReferenceNumber = new FILE_ID_128((ulong)Marshal.ReadInt64(ptr, 24), (ulong)Marshal.ReadInt64(ptr, 32));
                    record.Usn = Marshal.ReadInt64(ptr, 40);
                    record.TimeStamp = Marshal.ReadInt64(ptr, 48);
                    record.Reason = (uint)Marshal.ReadInt32(ptr, 56);
                    record.SourceInfo = (uint)Marshal.ReadInt32(ptr, 60);
                    record.SecurityId = (uint)Marshal.ReadInt32(ptr, 64);
                    record.FileAttributes = (uint)Marshal.ReadInt32(ptr, 68);
                    record.FileNameLength = (ushort)Marshal.ReadInt16(ptr, 72);
                    record.FileNameOffset = (ushort)Marshal.ReadInt16(ptr, 74);
                }
                else
                {
                    // Other versions (range tracking records) carry no file name.
                    offset += (int)record.RecordLength;
                    continue;
                }

                string fileName = Marshal.PtrToStringUni(IntPtr.Add(ptr, record.FileNameOffset), record.FileNameLength / 2);
                handler(new USN_RECORD(record, fileName));

                offset += (int)record.RecordLength;
            }
        }
    }
}
