/*
 * Tracks whether the mouse cursor is over the current Revit main window, one of its project views,
 * or a separate popup window whose handle is stored in PRIRAVIOPopupWindow. IsOverCurrentRevit
 * resets the shared static flags and recomputes them from the window under the cursor.
 * IsMouseOverProjectView and IsMouseOverPopupWindow only read those flags, so they reflect the
 * last IsOverCurrentRevit call. DestinationWindow records which window that call resolved to.
 */
using AVAIL.UI.Core.Windows32;
using Avail.RevitPlugin.UI.Extensions;
using System;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Avail.RevitPlugin.UI.Helpers
{
    public class RevitMessage
    {
        /// <summary>
        /// Window class name that identifies project views; it is compared case-insensitively.
        /// </summary>
        private const string PROJECT_VIEW_CLASS_NAME = "AfxFrameOrView140u";

        private static bool _isMouseOverCurrentProcess = false;
        private static bool _isMouseOverProjectView = false;
        private static bool _isMouseOverPopupWindow = false;


        public static IntPtr DestinationWindow { get; set; } = IntPtr.Zero;
        public static IntPtr PRIRAVIOPopupWindow { get; set; } = IntPtr.Zero;

        public static bool IsOverCurrentRevit()
        {
            // Resetting everything first means DestinationWindow stays zero when the cursor is
            // outside Revit or an error occurs.
            _isMouseOverProjectView = false;
            _isMouseOverCurrentProcess = false;
            _isMouseOverPopupWindow = false;
            DestinationWindow = IntPtr.Zero;

            ProcessCurrentRevitWindow();

            return _isMouseOverCurrentProcess;
        }

        public static bool IsMouseOverProjectView()
        {
            return _isMouseOverCurrentProcess && _isMouseOverProjectView;
        }

        public static bool IsMouseOverPopupWindow()
        {
            return _isMouseOverCurrentProcess && _isMouseOverPopupWindow;
        }

        public static void SendRevitMouseHover()
        {
            try
            {
                // Errors are swallowed, and the message carries zero for both wParam and lParam.
                User32.PostMessage(RevitApp.MainWindowHandle, User32.WM_MOUSEHOVER, IntPtr.Zero, IntPtr.Zero);
            }
            catch
            {
                // ignored
            }
        }

        private static void ProcessCurrentRevitWindow()
        {
            try
            {
  
                IntPtr hostWindow = RevitApp.MainWindowHandle;

                User32.GetCursorPos(out Point cursorPosition);
                IntPtr destinationWindow = User32.WindowFromPoint(cursorPosition);

                IntPtr hostWindowParent = User32.GetParentWindow(destinationWindow);
                IntPtr hostWindowOwner = User32.GetOwnerWindow(hostWindowParent);

                // The cursor counts as over this Revit when the parent of the window under it, or
                // that parent's owner, is the main window.
                _isMouseOverCurrentProcess = hostWindowParent == hostWindow || hostWindowOwner == hostWindow;

                if (_isMouseOverCurrentProcess)
                {
                    // When the cursor is over the popup, the main window is recorded as the
                    // destination instead of the popup itself.
                    if (PRIRAVIOPopupWindow != IntPtr.Zero && destinationWindow == PRIRAVIOPopupWindow)
                    {
                        DestinationWindow = hostWindow;
                        _isMouseOverCurrentProcess = true;
                        _isMouseOverPopupWindow = true;
                    }
                    else
                    {
                        // Class names longer than the buffer are cut short and therefore fail the
                        // comparison.
                        StringBuilder className = new StringBuilder(256);
                        User32.GetClassName(destinationWindow, className, className.Capacity);

                        _isMouseOverProjectView = string.Compare(className.ToString(),
                            PROJECT_VIEW_CLASS_NAME, true, CultureInfo.InvariantCulture) == 0;

                        DestinationWindow = destinationWindow;
                    }
                }
                else
                {
                    // The popup counts as over this Revit even when it sits outside the main
                    // window's hierarchy.
                    if (PRIRAVIOPopupWindow != IntPtr.Zero && destinationWindow == PRIRAVIOPopupWindow)
                    {
                        DestinationWindow = hostWindow;
                        _isMouseOverCurrentProcess = true;
                        _isMouseOverPopupWindow = true;
                    }
                }

            }
            catch
            {
                // Any failure reports the cursor as outside Revit, while the other flags keep the
                // values reset before the call.
                _isMouseOverCurrentProcess = false;
            }
        }

    }
  
}
