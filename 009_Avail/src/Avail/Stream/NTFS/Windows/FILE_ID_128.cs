using System;
using System.Runtime.InteropServices;

namespace Avail.Stream.NTFS.Windows
{
    /// <summary>
    /// A 128-bit file reference number as the change journal reports it. It converts to and from
    /// a Guid (its 16 bytes in the same order), which is how the directory map keys entries; a
    /// 64-bit NTFS reference number fills the low half.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FILE_ID_128 : IEquatable<FILE_ID_128>
    {
        public ulong LowPart;
        public ulong HighPart;

        public FILE_ID_128(ulong lowPart, ulong highPart)
        {
            LowPart = lowPart;
            HighPart = highPart;
        }

        public static implicit operator Guid(FILE_ID_128 id)
        {
            byte[] bytes = new byte[16];
            BitConverter.GetBytes(id.LowPart).CopyTo(bytes, 0);
            BitConverter.GetBytes(id.HighPart).CopyTo(bytes, 8);
            return new Guid(bytes);
        }

        public static implicit operator FILE_ID_128(Guid id)
        {
            byte[] bytes = id.ToByteArray();
            return new FILE_ID_128(BitConverter.ToUInt64(bytes, 0), BitConverter.ToUInt64(bytes, 8));
        }

        public bool Equals(FILE_ID_128 other)
        {
            return LowPart == other.LowPart && HighPart == other.HighPart;
        }

        public override bool Equals(object obj)
        {
            return obj is FILE_ID_128 other && Equals(other);
        }

        public override int GetHashCode()
        {
            return LowPart.GetHashCode() ^ HighPart.GetHashCode();
        }

        public override string ToString()
        {
            return ((Guid)this).ToString();
        }
    }
}
