using System.Runtime.InteropServices;

namespace Avail.Stream.NTFS.Windows
{
    /// <summary>
    /// The fixed part of a change journal record in its version 3 form; version 2 records are
    /// widened to it when read. The file name follows the fixed part in the journal buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct USN_RECORD_V3
    {
        public uint RecordLength;
        public ushort MajorVersion;
        public ushort MinorVersion;
        public FILE_ID_128 FileReferenceNumber;
        public FILE_ID_128 ParentFileReferenceNumber;
        public long Usn;
        public long TimeStamp;
        public uint Reason;
        public uint SourceInfo;
        public uint SecurityId;
        public uint FileAttributes;
        public ushort FileNameLength;
        public ushort FileNameOffset;
    }
}
