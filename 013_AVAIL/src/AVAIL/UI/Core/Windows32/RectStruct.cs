/*
 * A sequential rectangle of four ints like RECT, also marked serializable for .NET serialization.
 */
using System;
using System.Runtime.InteropServices;

namespace AVAIL.UI.Core.Windows32
{
    [Serializable, StructLayout(LayoutKind.Sequential)]
    public struct RectStruct
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
