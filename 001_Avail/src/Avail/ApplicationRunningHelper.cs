using System;
using System.Collections.Generic;
using Common.Logging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Hydrogen.Net.Windows;

namespace Avail
{
    /// <summary>
    /// Helper class to determine if Avail is already running. 
    /// </summary>
    public static class ApplicationRunningHelper
    {
        private static readonly ILog log = LogManager.GetLogger("Avail");

        /// <summary>
        /// 1 and 2 are the Win32 show codes SW_SHOWNORMAL and SW_SHOWMINIMIZED; 2 is also what
        /// WINDOWPLACEMENT.showCmd reports for a minimized window.
        /// </summary>
        private const int ShowNormal = 1;
        private const int ShowMinimized = 2;
        private const int ShowNoActivate = 8;

        /// <summary>
        /// Kept in a static field so the named mutex stays open, and owned, for as long as this
        /// process runs.
        /// </summary>
        private static Mutex m_mutex;
        /// <summary>
        /// True only when this process owns the mutex; DestroyMutex releases only then, because
        /// releasing an unowned mutex throws.
        /// </summary>
        private static bool m_bHasHandle = false;

        /// <summary>
        /// Gets the window handle of the tray
        /// </summary>
        /// <returns>window handle of the tray</returns>
        private static nint GetSystemTrayHandle()
        {
            // Walks the taskbar tree Shell_TrayWnd, TrayNotifyWnd, SysPager, ToolbarWindow32; a
            // missing level at any step yields zero.
            nint trayHwnd = User32.FindWindow("Shell_TrayWnd", null);

            if (trayHwnd != IntPtr.Zero)
            {
                trayHwnd = User32.FindWindowEx(trayHwnd, IntPtr.Zero, "TrayNotifyWnd", null);
                if (trayHwnd != IntPtr.Zero)
                {
                    trayHwnd = User32.FindWindowEx(trayHwnd, IntPtr.Zero, "SysPager", null);

                    if (trayHwnd != IntPtr.Zero)
                    {
                        trayHwnd = User32.FindWindowEx(trayHwnd, IntPtr.Zero, "ToolbarWindow32", null);
                        return trayHwnd;
                    }
                }
            }

            return IntPtr.Zero;
        }

        // Brings the window to the front
        public static void BringToFront(string windowName)
        {
            var enumerateWindows = new User32.EnumWindowsProc(EnumWindows);
            // The search text reaches the callback through a GCHandle, because the callback only
            // receives an integer parameter.
            var pinnedWindowName = GCHandle.Alloc(windowName);
            User32.EnumWindows(enumerateWindows, GCHandle.ToIntPtr(pinnedWindowName));
        }

        /// <summary>
        /// EnumWindows callback: returning false stops the enumeration, true continues it. Titles
        /// are lower-cased before the Contains test, so windowName must be lower case to match,
        /// e.g. "avail desktop".
        /// </summary>
        public static bool EnumWindows(nint hWnd, nint lParam)
        {
            var gcHandle = GCHandle.FromIntPtr(lParam);
            var windowName = gcHandle.Target as string;
            if (string.IsNullOrEmpty(windowName))
                return false;

            // Capacity is the title length plus one for the terminating null.
            var className = new StringBuilder(User32.GetWindowTextLength(hWnd) + 1);
            User32.GetWindowText(hWnd, className, className.Capacity);
            if (className.Length > 0 && className.ToString().ToLower().Contains(windowName))
            {
                if (IsMinimized(hWnd))
                {
                    User32.ShowWindowAsync(hWnd, ShowNormal);
                }
                else
                {
                    User32.ShowWindowAsync(hWnd, ShowNoActivate);
                }
                User32.SetForegroundWindow(hWnd);
                User32.SetActiveWindow(hWnd);
                // Only the first matching window is brought forward.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enumerates the child windows.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of window handles.</returns>
        public static List<nint> GetChildWindows(nint parent)
        {
            // Collects every child handle of parent. The GCHandle is freed in finally, and on an
            // error the handles gathered so far are still returned.
            var result = new List<nint>();
            var listHandle = GCHandle.Alloc(result);
            try
            {
                var childProc = new User32.EnumWindowsProc(EnumWindow);
                User32.EnumChildWindows(parent, childProc, GCHandle.ToIntPtr(listHandle));
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            finally
            {
                if (listHandle.IsAllocated)
                {
                    listHandle.Free();
                }
            }
            return result;
        }

        private static bool IsMinimized(nint hWnd)
        {
            var placement = new User32.WINDOWPLACEMENT();
            User32.GetWindowPlacement(hWnd, ref placement);

            // Only the minimized state counts; a maximized window is shown without activation
            // instead of restored.
            return placement.showCmd == ShowMinimized;
        }

        private static bool EnumWindow(nint handle, nint pointer)
        {
            var gch = GCHandle.FromIntPtr(pointer);

            // GetChildWindows always passes a List, so this only fires if the callback is reused
            // with another handle.
            if (gch.Target is not List<nint> list)
            {
                throw new InvalidCastException("GCHandle Target could not be cast as List<IntPtr>");
            }

            list.Add(handle);

            return true;
        }



        /// <summary>
        /// Used to determine if Avail is already running. 
        /// </summary>
        /// <returns>True if Avail is already running. False if it is not.</returns>
        public static bool IsApplicationRunning()
        {
            // The wake-up message is registered before the mutex check, so NotifyOtherInstance has
            // an id whichever way the check goes.
            RegisterMessage();

            // True means another process already holds the mutex.
            return !CreateMutex();
        }

        /// <summary>
        /// Stops the application.
        /// </summary>
        public static void StopApplication()
        {
            DestroyMutex();
        }

        /// <summary>
        /// Attempt to create the Avail mutex. If the mutex was able to be acquired, Avail is not in another
        ///   process. If the mutex was not able to be acquired, Avail is already running.
        /// </summary>
        /// <returns>True if the mutex was able to be acquired. False if the mutex was not able to be acquired.</returns>
        private static bool CreateMutex()
        {
            log.Debug("Creating mutex to determine if Avail is already running");
            //Create a unique identifier for this application within the .NET single instance framework.
            var appGuid = ((GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();
            log.Debug("Avail application identifier - " + appGuid);

            //Create a unique identifier for this application's mutex within the scope of this user.
            string mutexId = string.Format("Global\\{{{0}~{1}~{2}}}", appGuid, Environment.UserDomainName, Environment.UserName);
            log.Debug("Avail mutex id - " + mutexId);

            //Instantiate our mutex Obejct, telling it not to take initial ownership of the mutex, since that
            //  it is buggy at best otherwise.
            m_mutex = new Mutex(false, mutexId);

            //Create a security rule allowing the current user to have full control over the mutex, same goes for everyone
            // and build a mutex security policey from it and apply the policey to the mutex.
            var accessRule = new MutexAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                MutexRights.FullControl,
                AccessControlType.Allow);

            var mutexSecurity = new MutexSecurity();
            mutexSecurity.AddAccessRule(accessRule);
            m_mutex.SetAccessControl(mutexSecurity);

            //This process will wait for half a second (500 milliseconds) to attempt to acquire a handle to the mutex.
            try
            {
                // Waits up to 500 ms; false means another process owns the mutex.
                m_bHasHandle = m_mutex.WaitOne(500, false);
            }
            catch (AbandonedMutexException)
            {
                // Abandoned means the previous owner ended without releasing, and this thread now
                // owns the mutex.
                m_bHasHandle = true; // the calling thread must now call ReleaseMutex
                log.Debug("GHOST PROCESS ALERT - mutex was Avail in another process!!!");
            }
            catch (Exception e)
            {
                // Any other failure leaves m_bHasHandle false, so the app is treated as already
                // running.
                log.Error(e);
            }

            return m_bHasHandle;
        }

        /// <summary>
        /// Destroys the application mutex. Once destroyed Avail will no longer be within a single instance application.
        /// </summary>
        private static void DestroyMutex()
        {
            //If we have a handle to the mutex, free the handle so that another instance of the application may be created,
            // otherwise just let this die quietly.
            if (m_bHasHandle)
            {
                // ReleaseMutex must run on the thread that acquired the mutex, or it throws.
                m_mutex.ReleaseMutex();
            }
        }


        /// <remarks>
        /// Attempts to register a Windows message. If there is an error registering
        ///   the Windows message, the error will be logged.
        /// </remarks>
        private static void RegisterMessage()
        {
            // The same string yields the same id in every process, which is how instances agree on
            // the message. Zero means registration failed.
            m_uiMessage = User32.RegisterWindowMessage(m_message);

            if (m_uiMessage == 0)
            {
                log.Error(Marshal.GetLastWin32Error().ToString());
            }
        }

        /// <summary>
        /// Attempts to notify another instance of Avail that the user has launched Avail again. If there
        ///   is an error posting the Windows message, the error is logged.
        /// </summary>
        public static void NotifyOtherInstance()
        {
            if (m_uiMessage != 0)
            {
                // Broadcast to all top-level windows. SendNotifyMessage does not wait for windows
                // on other threads, and the call is skipped when registration failed.
                User32.SendNotifyMessage(new IntPtr(User32.HWND_BROADCAST), m_uiMessage, UIntPtr.Zero, IntPtr.Zero);
            }
        }

        // The unique message that determines if another instance is running.
        private static string m_message = "AV_AVAIL_WAKE_UP";
        /// <summary>
        /// The registered Windows message ID.
        /// </summary>
        public static uint m_uiMessage = 0;
    }
}
