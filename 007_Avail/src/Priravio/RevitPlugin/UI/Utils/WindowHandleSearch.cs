/*
 * Finds the current process's main top-level window by enumerating all windows, and wraps the
 * handle so it can serve as an owner for both WPF and WinForms dialogs. GetMainWindow collects the
 * visible, parentless windows of the process, and DetermineMainWindow picks one of them.
 */
using AVAIL.UI.Core.Windows32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Interop;

namespace Avail.RevitPlugin.UI.Utils
{
    public class WindowHandleSearch : IWin32Window, System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// Recomputed on every read. Each access enumerates the windows again and returns a new
        /// wrapper, whose Handle is IntPtr.Zero when no window qualified.
        /// </summary>
        public static WindowHandleSearch MainWindowHandle
        {
            get
            {
                Process currentProcess = Process.GetCurrentProcess();
                IntPtr mainWindowHwnd = GetMainWindow(currentProcess.Id);
                return new WindowHandleSearch(mainWindowHwnd);
            }
        }

        public IntPtr Handle
        {
            get; private set;
        }

        public WindowHandleSearch(IntPtr hwnd)
        {
            Handle = hwnd;
        }

        /// <summary>
        /// The shell's desktop window is skipped, as are hidden windows and windows with a parent
        /// or owner (non-zero GetParent). Any exception during enumeration is swallowed, and
        /// whatever was collected up to that point is used.
        /// </summary>
        public static IntPtr GetMainWindow(int processId)
        {
            IntPtr _shellWindow = User32.GetShellWindow();
            List<IntPtr> windowsForPid = new List<IntPtr>();
            try
            {
                User32.EnumWindows(delegate (IntPtr hWnd, IntPtr lParam)
                {
                    if (hWnd == _shellWindow)
                    {
                        return true;
                    }
                    if (!User32.IsWindowVisible(hWnd))
                    {
                        return true;
                    }
                    uint processIdVal;
                    User32.GetWindowThreadProcessId(hWnd, out processIdVal);
                    if (processIdVal == processId)
                    {
                        if (User32.GetParent(hWnd) == IntPtr.Zero)
                        {
                            windowsForPid.Add(hWnd);
                        }
                    }
                    // Returning true keeps EnumWindows going through every top-level window.
                    return true;
                }, IntPtr.Zero);
            }
            catch (Exception)
            { }

            return DetermineMainWindow(windowsForPid);
        }

        /// <summary>
        /// No candidates gives IntPtr.Zero, and a single candidate is returned as is. With several
        /// candidates, the first whose title contains "autodesk revit", ignoring case, wins;
        /// untitled windows are skipped, and if none matches, the result is IntPtr.Zero.
        /// </summary>
        private static IntPtr DetermineMainWindow(List<IntPtr> handles)
        {
            if (handles == null || handles.Count == 0)
            {
                return IntPtr.Zero;
            }
            else
            {
                IntPtr mainWindowHwnd = IntPtr.Zero;
                if (handles.Count == 1)
                {
                    mainWindowHwnd = handles[0];
                }
                else
                {
                    foreach (var handle in handles)
                    {
                        int capacity = User32.GetWindowTextLength(handle);
                        if (capacity != 0)
                        {
                            StringBuilder windowText = new StringBuilder(capacity);
                            // GetWindowText counts the terminating null within its limit, so
                            // capacity + 1 is passed to read the whole title; for example, a
                            // 20-character title needs a limit of 21.
                            User32.GetWindowText(handle, windowText, capacity + 1);
                            if (windowText.ToString().ToLower().Contains("autodesk revit"))
                            {
                                mainWindowHwnd = handle;
                                break;
                            }
                        }
                    }
                }

                return mainWindowHwnd;
            }
        }
    }
}
