/*
 * Declares the Win32 GetFullPathName import and the path-length threshold that LongPathHelper
 * uses.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace Avail.Stream.Helpers.Windows
{
    class Kernel32
    {
        /// <summary>
        /// LongPathHelper adds the long-path prefix to paths longer than this.
        /// </summary>
        internal const Int32 MAX_PATH = 247;

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error in LongPathHelper read the failure
        /// code.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Int32 GetFullPathName(
            [MarshalAs(UnmanagedType.LPTStr)] String lpFileName,
            Int32 nBufferLength,
            StringBuilder lpBuffer,
            IntPtr mustBeZero);
    }
}
