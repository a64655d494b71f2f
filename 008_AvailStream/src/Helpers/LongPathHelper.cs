/*
 * Turns a path into an absolute path with the Win32 GetFullPathName call, and handles the \\?\
 * long-path prefix around it. GetFullPath adds the prefix only when it is needed, resolves the
 * path, and strips the prefix again, so callers get a plain or \\server form back. A failed
 * resolution raises a Win32Exception that carries the last Win32 error code.
 */
using Hydrogen.Net.Core.Models;
using System;
using System.Runtime.InteropServices;
using System.Text;
using Avail.Stream.Helpers.Windows;

namespace Avail.Stream.Helpers
{
    public class LongPathHelper
    {
        /// <summary>
        /// Null or empty input passes the prefix check unchanged and goes straight to the Win32
        /// call. A result of zero or less from that call becomes a Win32Exception.
        /// </summary>
        public static string GetFullPath(string path)
        {
            path = CheckAddLongPathPrefix(path);

            var builder = new StringBuilder();
            // With a buffer size of zero, this call only reports how large a buffer is needed.
            var result = Kernel32.GetFullPathName(path, 0, builder, IntPtr.Zero);
            builder.Length = result;
            // The second call fills the builder, using the length taken from the first call.
            result = Kernel32.GetFullPathName(path, builder.Length, builder, IntPtr.Zero);

            if (result <= 0)
            {
                var lastWin32Error = Marshal.GetLastWin32Error();
                throw new System.ComponentModel.Win32Exception(lastWin32Error, $"Error {lastWin32Error} getting full path for '{path}'");
            }

            // Strips the prefix that CheckAddLongPathPrefix may have added, so the caller gets
            // back the same form it passed in.
            return CheckRemoveLongPathPrefix(builder.ToString());
        }

        static string CheckAddLongPathPrefix(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\?\"))
            {
                return path;
            }

            // Only add the long path prefix if longer than MAX_PATH (or it contains a "~").
            // More info:
            // https://msdn.microsoft.com/en-us/library/windows/desktop/aa365247(v=vs.85).aspx#maxpath
            if (path.Length > Kernel32.MAX_PATH || path.Contains("~"))
            {
                return ForceAddLongPathPrefix(path);
            }

            return path;
        }

        /// <summary>
        /// Example: \\?\UNC\srv\share becomes \\srv\share, and \\?\C:\dir becomes C:\dir. Any other
        /// path is returned as is.
        /// </summary>
        static string CheckRemoveLongPathPrefix(string path)
        {
            var returnPath = path;
            if (path.StartsWith(@"\\?\"))
            {
                if (path.StartsWith(@"\\?\" + "UNC\\"))
                {
                    // Substring(8) drops the eight characters of \\?\UNC\ and puts back the
                    // leading \\ of a UNC path.
                    returnPath = @"\\" + path.Substring(8);
                }
                else
                {
                    returnPath = path.Substring(4);
                }
            }

            return returnPath;
        }

        /// <summary>
        /// Paths that are already prefixed, or null or empty, are returned unchanged, so calling
        /// this twice never doubles the prefix.
        /// </summary>
        static string ForceAddLongPathPrefix(string path)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith(@"\\?\"))
            {
                return path;
            }

            if (path.StartsWith(@"\\"))
            {
                // A UNC path needs the UNC form: \\srv\share becomes \\?\UNC\srv\share.
                return @"\\?\UNC\" + path.Substring(2);
            }

            return @"\\?\" + path;
        }
    }
}
