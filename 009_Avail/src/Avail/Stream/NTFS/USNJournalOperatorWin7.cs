using Avail.Stream.NTFS.Windows;

namespace Avail.Stream.NTFS
{
    /// <summary>
    /// Change journal operator for Windows 7 / Server 2008 R2, which know only the version 0
    /// input blocks (and return version 2 records).
    /// </summary>
    internal class USNJournalOperatorWin7 : UsnJournalOperator
    {
        public USNJournalOperatorWin7(string volume) : base(volume)
        {
        }

        protected override object CreateEnumData(ulong startFileReferenceNumber, long highUsn)
        {
            return new Kernel32.MFT_ENUM_DATA_V0
            {
                StartFileReferenceNumber = startFileReferenceNumber,
                LowUsn = 0,
                HighUsn = highUsn
            };
        }

        protected override object CreateReadData(long startUsn, ulong usnJournalId)
        {
            return new Kernel32.READ_USN_JOURNAL_DATA_V0
            {
                StartUsn = startUsn,
                ReasonMask = 0xFFFFFFFF,
                ReturnOnlyOnClose = 0,
                Timeout = 0,
                BytesToWaitFor = 0,
                UsnJournalID = usnJournalId
            };
        }
    }
}
