/*
 * Declares user32 imports for system menus, popup menu tracking, posting window messages and
 * enabling menu items, plus wininet imports for setting internet options, with the option
 * constants passed to them.
 */
using System;
using System.Runtime.InteropServices;

namespace AVAIL.UI.Core.Behaviors.Windows

{
    static class NativeMethods
    {
        public const int INTERNET_OPTION_END_BROWSER_SESSION = 42;
        /// <summary>
        /// In WinINet, option 81 takes a behavior value such as 3, which stops cookies from being
        /// persisted.
        /// </summary>
        public const int INTERNET_OPTION_SUPPRESS_BEHAVIOR   = 81;
        public const int INTERNET_SUPPRESS_COOKIE_PERSIST    = 3;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        internal static extern int TrackPopupMenuEx(IntPtr hmenu, uint fuFlags, int x, int y, IntPtr hwnd, IntPtr lptpm);

        [DllImport("user32.dll")]
        internal static extern IntPtr PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        internal static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetSetOption(
          IntPtr hInternet,
          int dwOption,
          IntPtr lpBuffer,
          int lpdwBufferLength);

        /// <summary>
        /// This overload passes one int by reference, for options whose buffer is a single integer.
        /// SetLastError lets Marshal.GetLastWin32Error report why a false result occurred.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetOption(
          IntPtr hInternet,
          int dwOption,
          ref int flag,
          int dwBufferLength);
    }
}
