/*
 * Works out what lies under the mouse cursor relative to Revit's main window using Win32 calls.
 * IsOverCurrentRevit resets the cached flags and recomputes them. IsMouseOverProjectView and
 * IsMouseOverPopupWindow only read those cached flags, so they are meaningful only after
 * IsOverCurrentRevit has run. DestinationWindow records which window should receive the hover.
 */
using AVAIL.UI.Core.Windows32;
using System;
using System.Drawing;
using System.Globalization;
using System.Text;

namespace Avail.RevitPlugin.UI.Helpers
{
    public class RevitMessage
   {
        public static IntPtr DestinationWindow { get; set; } = IntPtr.Zero;

        /// <summary>
        /// When set, this window counts as part of Revit even if it is not parented or owned by the
        /// main window.
        /// </summary>
        public static IntPtr AVAILPopupWindow { get; set; } = IntPtr.Zero;

        private static bool _isMouseOverCurrentProcess = false;

        private static bool _isMouseOverProjectView = false;
        private static bool _isMouseOverPopupWindow = false;

        private const string PROJECT_VIEW_CLASS_NAME = "AfxFrameOrView140u";

        /// <summary>
        /// All flags and DestinationWindow are cleared first, so no result from an earlier cursor
        /// position survives.
        /// </summary>
        public static bool IsOverCurrentRevit()
        {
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
                // PostMessage queues the hover message without waiting. Any exception is
                // swallowed, so a failed post is silent.
                User32.PostMessage(RevitApp.MainWindowHandle, (int)WindowsMessages.WM_MOUSEHOVER, IntPtr.Zero, IntPtr.Zero);
            }
            catch
            {

            }
        }

        private static void ProcessCurrentRevitWindow()
        {
            try
            {
                var mainWindowPtr = RevitApp.MainWindowHandle;
                Point p;
                User32.GetCursorPos(out p);
                var hWnd = User32.WindowFromPoint(p);
                // The cursor's window is walked up to its parent, and the parent up to its owner.
                // A match at either level ties the window to Revit.
                var hWndParent = User32.GetParentWindow(hWnd);
                var hWndOwner = User32.GetOwnerWindow(hWndParent);
                _isMouseOverCurrentProcess = hWndParent == mainWindowPtr || hWndOwner == mainWindowPtr;

                if (_isMouseOverCurrentProcess)
                {
                    // Over the popup, the main window becomes the destination rather than the
                    // popup itself.
                    if (AVAILPopupWindow != IntPtr.Zero && hWnd == AVAILPopupWindow)
                    {
                        DestinationWindow = mainWindowPtr;
                        _isMouseOverCurrentProcess = true;
                        _isMouseOverPopupWindow = true;
                    }
                    else
                    {
                        var className = new StringBuilder(256);
                        User32.GetClassName(hWnd, className, className.Capacity);
                        // This is a case-insensitive ordinal-culture match of the window class
                        // against the project-view class constant.
                        _isMouseOverProjectView = string.Compare(className.ToString(), PROJECT_VIEW_CLASS_NAME, true, CultureInfo.InvariantCulture) == 0;

                        DestinationWindow = hWnd;
                    }

                }
                else if (AVAILPopupWindow != IntPtr.Zero && hWnd == AVAILPopupWindow)
                {
                    DestinationWindow = mainWindowPtr;
                    _isMouseOverCurrentProcess = true;
                    _isMouseOverPopupWindow = true;
                }
            }
            catch
            {
                // Only this flag is reset, but it also gates both the project-view and popup
                // queries, so neither returns true after a failure.
                _isMouseOverCurrentProcess = false;
            }
        }
    }
}
