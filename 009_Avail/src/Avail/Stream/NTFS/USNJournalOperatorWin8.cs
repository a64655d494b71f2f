using Avail.Stream.NTFS.Windows;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Change journal operator for Windows 8 / Server 2012 and later, which take the version 1
    /// input blocks and may return version 2 or 3 records.
    /// </summary>
    internal class USNJournalOperatorWin8 : UsnJournalOperator
    {
        private const ushort MIN_MAJOR_VERSION = 2;
        private const ushort MAX_MAJOR_VERSION = 3;

        public USNJournalOperatorWin8(string volume) : base(volume)
        {
        }

        protected override object CreateEnumData(ulong startFileReferenceNumber, long highUsn)
        {
            return new Kernel32.MFT_ENUM_DATA_V1
            {
                StartFileReferenceNumber = startFileReferenceNumber,
                LowUsn = 0,
                HighUsn = highUsn,
                MinMajorVersion = MIN_MAJOR_VERSION,
                MaxMajorVersion = MAX_MAJOR_VERSION
            };
        }

        protected override object CreateReadData(long startUsn, ulong usnJournalId)
        {
            return new Kernel32.READ_USN_JOURNAL_DATA_V1
            {
                StartUsn = startUsn,
                ReasonMask = 0xFFFFFFFF,
                ReturnOnlyOnClose = 0,
                Timeout = 0,
                BytesToWaitFor = 0,
                UsnJournalID = usnJournalId,
                MinMajorVersion = MIN_MAJOR_VERSION,
                MaxMajorVersion = MAX_MAJOR_VERSION
            };
        }
    }
}
