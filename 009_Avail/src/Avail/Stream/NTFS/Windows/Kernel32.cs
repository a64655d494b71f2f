using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Avail.Stream.NTFS.Windows
{
    /// <summary>
    /// The kernel32 calls and structures the change journal operators use (Windows only).
    /// </summary>
    internal static class Kernel32
    {
        internal const uint GENERIC_READ = 0x80000000;
        internal const uint GENERIC_WRITE = 0x40000000;
        internal const uint FILE_SHARE_READ = 0x00000001;
        internal const uint FILE_SHARE_WRITE = 0x00000002;
        internal const uint FILE_SHARE_DELETE = 0x00000004;
        internal const uint OPEN_EXISTING = 3;
        internal const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

        internal const uint FILE_ATTRIBUTE_HIDDEN = 0x00000002;
        internal const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

        // CTL_CODE(FILE_DEVICE_FILE_SYSTEM, function, method, FILE_ANY_ACCESS)
        internal const uint FSCTL_ENUM_USN_DATA = 0x000900b3;
        internal const uint FSCTL_READ_USN_JOURNAL = 0x000900bb;
        internal const uint FSCTL_CREATE_USN_JOURNAL = 0x000900e7;
        internal const uint FSCTL_QUERY_USN_JOURNAL = 0x000900f4;

        internal const int ERROR_HANDLE_EOF = 38;
        internal const int ERROR_JOURNAL_NOT_ACTIVE = 1179;
        internal const int ERROR_JOURNAL_ENTRY_DELETED = 1181;

        internal const uint USN_REASON_DATA_OVERWRITE = 0x00000001;
        internal const uint USN_REASON_DATA_EXTEND = 0x00000002;
        internal const uint USN_REASON_DATA_TRUNCATION = 0x00000004;
        internal const uint USN_REASON_FILE_CREATE = 0x00000100;
        internal const uint USN_REASON_FILE_DELETE = 0x00000200;
        internal const uint USN_REASON_RENAME_OLD_NAME = 0x00001000;
        internal const uint USN_REASON_RENAME_NEW_NAME = 0x00002000;
        internal const uint USN_REASON_CLOSE = 0x80000000;

        [StructLayout(LayoutKind.Sequential)]
        internal struct USN_JOURNAL_DATA_V0
        {
            public ulong UsnJournalID;
            public long FirstUsn;
            public long NextUsn;
            public long LowestValidUsn;
            public long MaxUsn;
            public ulong MaximumSize;
            public ulong AllocationDelta;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct CREATE_USN_JOURNAL_DATA
        {
            public ulong MaximumSize;
            public ulong AllocationDelta;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MFT_ENUM_DATA_V0
        {
            public ulong StartFileReferenceNumber;
            public long LowUsn;
            public long HighUsn;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct MFT_ENUM_DATA_V1
        {
            public ulong StartFileReferenceNumber;
            public long LowUsn;
            public long HighUsn;
            public ushort MinMajorVersion;
            public ushort MaxMajorVersion;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct READ_USN_JOURNAL_DATA_V0
        {
            public long StartUsn;
            public uint ReasonMask;
            public uint ReturnOnlyOnClose;
            public ulong Timeout;
            public ulong BytesToWaitFor;
            public ulong UsnJournalID;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct READ_USN_JOURNAL_DATA_V1
        {
            public long StartUsn;
            public uint ReasonMask;
            public uint ReturnOnlyOnClose;
            public ulong Timeout;
            public ulong BytesToWaitFor;
            public ulong UsnJournalID;
            public ushort MinMajorVersion;
            public ushort MaxMajorVersion;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct BY_HANDLE_FILE_INFORMATION
        {
            public uint FileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
            public uint VolumeSerialNumber;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint NumberOfLinks;
            public uint FileIndexHigh;
            public uint FileIndexLow;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(
            string lpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeviceIoControl(
            SafeFileHandle hDevice,
            uint dwIoControlCode,
            IntPtr lpInBuffer,
            int nInBufferSize,
            IntPtr lpOutBuffer,
            int nOutBufferSize,
            out int lpBytesReturned,
            IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetFileInformationByHandle(
            SafeFileHandle hFile,
            out BY_HANDLE_FILE_INFORMATION lpFileInformation);
    }
}
