/*
 * A rectangle of four ints, laid out sequentially to match the Win32 RECT layout when marshaled.
 */
using System.Runtime.InteropServices;

namespace AVAIL.UI.Core.Windows32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
