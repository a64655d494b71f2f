using System.Linq;
using System.Reflection;

namespace Hydrogen.Net.Windows
{
    /// <summary>
    /// Static readonly rather than const, so these cannot be case labels or attribute arguments.
    /// Combine them with bitwise OR.
    /// </summary>
    public static class SWP // Specified with Position
{
    public static readonly int NOSIZE = 0x0001; // Ignores the cx and cy parameters. (maintain current size)
    public static readonly int NOMOVE = 0x0002; // Ignores the X and Y parameters. (maintain current position
    public static readonly int NOZORDER = 0x0004; // Ignores the hwndInsertAfter parameter. (retains the current Z order)
    public static readonly int NOREDRAW = 0x0008; // Does not redraw changes. (no repaint)
    public static readonly int NOACTIVATE = 0x0010;
    public static readonly int DRAWFRAME = 0x0020; // Draws the frame (defined in the window's class description) around the window
    /// <summary>
    /// Same bit as DRAWFRAME, so either name sets the same flag.
    /// </summary>
    public static readonly int FRAMECHANGED = 0x0020;
    public static readonly int SHOWWINDOW = 0x0040; // Displays the window
    public static readonly int HIDEWINDOW = 0x0080;
    public static readonly int NOCOPYBITS = 0x0100; // Discards the entire contents of the client area. If this flag is not specified, the valid contents of the client area are saved and copied back into the client area after the window is sized or positioned
    public static readonly int NOOWNERZORDER = 0x0200; // Does not change the owner window's position in the Z order.
    /// <summary>
    /// Same bit as NOOWNERZORDER.
    /// </summary>
    public static readonly int NOREPOSITION = 0x0200;
    public static readonly int NOSENDCHANGING = 0x0400; // Prevents the window from receiving the WM_WINDOWPOSCHANGING message. (no able to cancel move)
    public static readonly int DEFERERASE = 0x2000;
    public static readonly int ASYNCWINDOWPOS = 0x4000;
}

    public class WinError
    {
        public const int ERROR_ACCESS_DENIED = 5;
        public const int ERROR_NO_ASSOCIATION = 0x483;
        /// <summary>
        /// Returns the name of the first public field equal to result, or an empty string when none
        /// matches. Every public field must be an int because each value is unboxed to int. A field
        /// of another type would throw InvalidCastException here.
        /// </summary>
        public static string GetErrorName(int result)
        {
            foreach (FieldInfo fi in typeof(WinError).GetFields())
            {
                if ((int)fi.GetValue(null)== result)
                {
                    return fi.Name;
                }
            }
            return string.Empty;
        }
    }
}
