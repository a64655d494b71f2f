using System;
using System.Runtime.InteropServices;

namespace Avail.Stream.NTFS.Windows
{
    /// <summary>
    /// The mpr call that turns a path on a mapped drive into its UNC form (Windows only).
    /// </summary>
    internal static class MPR
    {
        internal const int NO_ERROR = 0;

        /// <summary>
        /// Asks for a UNIVERSAL_NAME_INFO: a pointer to the UNC string, followed by the string.
        /// </summary>
        internal const int UNIVERSAL_NAME_INFO_LEVEL = 0x00000001;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        internal static extern int WNetGetUniversalName(string lpLocalPath, int dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);
    }
}
