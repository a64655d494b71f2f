/*
 * Automates Revit's built-in file dialogs. It posts a postable command, hooks that command's
 * BeforeExecuted event for one use, and then polls from a background thread or task for the dialog
 * by its title. When the dialog appears, it types a path into the file-name box and clicks Open.
 * For Insert Views From File, it then handles the Insert Views dialog, checking list items whose
 * text matches SelectedItems and, when no window is to be launched, clicking OK. The posting call,
 * the event handler and the polling loop share state only through static fields (Filepath,
 * SelectedItems, mFromDocument and the volatile flags), so overlapping operations would share
 * them.
 */
using AVAIL.UI.Core.Commands;
using AVAIL.UI.Core.Windows32;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Macros;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Helpers;
using Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace Avail.RevitPlugin.UI.Utils
{
    public class RevitWinAPIUtils
    {
        protected static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        /// <summary>
        /// Window message values sent through User32.SendMessage to set edit text, send a key press
        /// and click a button.
        /// </summary>
        const uint WM_SETTEXT = 0x000C;
        const uint WM_KEYDOWN = 0x0100;
        const uint BN_CLICKED = 0x00F5;

        /// <summary>
        /// List-box messages for per-item selection, current selection, item count, item text and
        /// item text length.
        /// </summary>
        const uint LB_SETSEL = 0x0185;
        const uint LB_SETCURSEL = 0x0186;
        const uint LB_GETCOUNT = 0x018b;
        const uint LB_GETTEXT = 0x0189;
        const uint LB_GETTEXTLEN = 0x018A;

        /// <summary>
        /// Handshake flags for the two Insert Views phases. A MessageSent flag records that the
        /// path or OK was sent, and the phase ends once the window has disappeared after that. The
        /// flags are volatile so the polling thread sees changes right away.
        /// </summary>
        private static volatile bool mIsOpenMessageSent = false;
        private static volatile bool mIsOpenWindowClosed = false;
        private static volatile bool mIsInsertMessageSent = false;
        private static volatile bool mIsInsertWindowClosed = false;
        /// <summary>
        /// Copied from the public call so the BeforeExecuted handler, which gets no such argument,
        /// knows whether to click OK.
        /// </summary>
        private static volatile bool _willLaunchWindow = false;
        private static IntPtr mInsertViewHandle = IntPtr.Zero;

        /// <summary>
        /// Each binding is created once per command id and then reused; handlers are attached per
        /// call and detached in the handler or in Cleanup.
        /// </summary>
        private static AddInCommandBinding mLoadGroupCommandBinding = null;
        private static AddInCommandBinding mLoadFamilyCommandBinding = null;
        private static AddInCommandBinding insertCommandBinding = null;
        private static Document mFromDocument = null;

        /// <summary>
        /// The same sent-then-closed handshake, used for the Load as Group and Load Family dialogs.
        /// </summary>
        private static volatile bool _isMessageSent = false;
        private static volatile bool _isWindowClosed = false;

        /// <summary>
        /// Path typed into the Open dialog. FindInsertViewsWindow sets it, and FindWindow falls
        /// back to it when no source document is stored.
        /// </summary>
        public static string Filepath;
        /// <summary>
        /// View names to check in the Insert Views list, compared by exact text.
        /// </summary>
        public static List<string> SelectedItems = new List<string>();

        #region Query Win32Api Windows

        /// <summary>
        /// Find the Revit Insert Views Window and handle it. Window Select the Views in the Insert Views list.
        /// </summary>
        public static bool FindInsertViewsWindow(UIApplication application, string filepath, IEnumerable<string> selectedItems, bool willLaunchWindow)
        {
            // Returns true once the command has been posted; the dialog automation runs later,
            // when Revit raises BeforeExecuted. Cleanup runs first, so the handler is never
            // attached twice. A null selectedItems throws in ToList, which is logged and reported
            // as false.
            _willLaunchWindow = willLaunchWindow;
            Cleanup(application);

            bool postedOpen = false;
            try
            {
                Filepath = filepath;
                SelectedItems = selectedItems.ToList();
                var revitCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.InsertViewsFromFile);

                if (insertCommandBinding == null)
                {
                    insertCommandBinding = application.CreateAddInCommandBinding(revitCommandId);
                }

                // Attached before PostCommand, because the posted command only runs, and raises
                // BeforeExecuted, after control returns to Revit.
                insertCommandBinding.BeforeExecuted += InsertCommandBinding_BeforeExecuted;
                application.PostCommand(revitCommandId);
                postedOpen = true;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }

            return postedOpen;
        }

        private static void InsertCommandBinding_BeforeExecuted(object sender, Autodesk.Revit.UI.Events.BeforeExecutedEventArgs e)
        {
            // Detaches itself first, so the automation applies only to this posted command and not
            // to later manual uses of the same command.
            insertCommandBinding.BeforeExecuted -= InsertCommandBinding_BeforeExecuted;
            FindInsertViewsWindowAsync(_willLaunchWindow);
        }

        /// <summary>
        /// Remove event Handlers associated with revitCommandBindings
        /// </summary>
        public static void Cleanup(UIApplication uiApplication)
        {
            // Removing a handler that is not attached has no effect, so this can safely run before
            // every operation.
            if (insertCommandBinding != null)
            {
                insertCommandBinding.BeforeExecuted -= InsertCommandBinding_BeforeExecuted;
            }

            if (mLoadGroupCommandBinding != null)
            {
                mLoadGroupCommandBinding.BeforeExecuted -= LoadGroupCommandBinding_BeforeExecuted;
            }
            if (mLoadFamilyCommandBinding != null)
            {
                mLoadFamilyCommandBinding.BeforeExecuted -= LoadFamilyCommandBinding_BeforeExecuted;
            }
        }

        /// <summary>
        /// Starts the polling on a background thread and blocks the caller for at most two seconds.
        /// If the dialogs are still open after that, the thread keeps polling on its own, and
        /// because it is a background thread it does not keep the process alive.
        /// </summary>
        private static void FindInsertViewsWindowAsync(bool willLaunchWindow)
        {
            _willLaunchWindow = willLaunchWindow;
            Thread t = new Thread(FindInsertViewsFromFileWindow);
            t.IsBackground = true;
            t.Start();
            while (!t.IsAlive) ;
            t.Join(2000); //block for up to 2 seconds
        }

        /// <summary>
        /// Runs two polling phases in order. Phase one waits for a window titled Open, writes
        /// Filepath into the Edit inside its ComboBox, clicks Open, and ends once that window has
        /// gone after the send. Phase two watches the Insert Views window and applies the view
        /// selection. Each loop exits only through its flags, so it keeps polling until the
        /// expected window has appeared and then closed.
        /// </summary>
        private static void FindInsertViewsFromFileWindow()
        {
            mIsOpenMessageSent = false;
            while (mIsOpenWindowClosed == false)
            {
                IntPtr windowHandle = User32.FindWindow(null, "Open");
                if (windowHandle == IntPtr.Zero)
                {
                    // A missing window counts as closed only after the path was sent; this tells a
                    // dialog not yet shown apart from one already dismissed.
                    if (mIsOpenMessageSent == true)
                    {
                        mIsOpenWindowClosed = true;
                        mIsOpenMessageSent = false;
                    }
                }
                else
                {
                    // The file-name box is the Edit child of the dialog's ComboBox; if either is
                    // not found yet, the loop simply tries again.
                    IntPtr comboBoxHandle = User32.FindWindowEx(windowHandle, IntPtr.Zero, "ComboBox", string.Empty);
                    IntPtr textBoxHandle = User32.FindWindowEx(comboBoxHandle, IntPtr.Zero, "Edit", string.Empty);
                    if (textBoxHandle != IntPtr.Zero)
                    {
                        IntPtr openButtonHwnd = User32.FindWindowEx(windowHandle, IntPtr.Zero, "Button", "&Open");
                        if (openButtonHwnd != IntPtr.Zero)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(Filepath);
                            User32.SendMessage(textBoxHandle, WM_SETTEXT, IntPtr.Zero, sb);
                            User32.SendMessage(openButtonHwnd, BN_CLICKED, IntPtr.Zero, IntPtr.Zero);
                            mIsOpenMessageSent = true;
                        }
                    }
                }
            }
            // Reset so that phase one of the next run loops again instead of exiting at once.
            mIsOpenWindowClosed = false;

            mIsInsertMessageSent = false;
            while (mIsInsertWindowClosed == false)
            {
                mInsertViewHandle = User32.FindWindow(null, "Insert Views");
                if (mInsertViewHandle == IntPtr.Zero)
                {
                    if (mIsInsertMessageSent == true)
                    {
                        mIsInsertWindowClosed = true;
                        mIsInsertMessageSent = false;
                    }
                }
                else
                {
                    IntPtr listBoxHwnd = User32.FindWindowEx(mInsertViewHandle, IntPtr.Zero, "ListBox", string.Empty);
                    if (listBoxHwnd != IntPtr.Zero)
                    {
                        var selectedIndexes = GetListBoxContents(mInsertViewHandle, listBoxHwnd);
                        if (selectedIndexes == null)
                        {
                            mIsInsertMessageSent = true;
                            if (!SelectedItems.Any())
                            {
                                mIsInsertWindowClosed = true;
                            }
                        }
                        else if (selectedIndexes.Count > 0)
                        {
                            // At least one view matched. Without a launch window, OK is clicked
                            // and the loop waits for the dialog to close. With a launch window,
                            // the dialog is left open for the user and polling stops at once,
                            // since a match implies SelectedItems is non-empty.
                            if (!_willLaunchWindow)
                            {
                                // Hand OK button without the modal Revit Error Window. The user would then need to handle the error.
                                // They need to make sure to cancel the window without adding anything.
                                // This resulted in crashes.
                                IntPtr okButtonHwnd = User32.FindWindowEx(mInsertViewHandle, IntPtr.Zero, "Button", "OK");
                                if (okButtonHwnd != IntPtr.Zero)
                                {
                                    User32.SendMessage(okButtonHwnd, BN_CLICKED, IntPtr.Zero, IntPtr.Zero);
                                    mIsInsertMessageSent = true;
                                }
                            }
                            else
                            {
                                mIsInsertMessageSent = true;
                                if (SelectedItems.Any())
                                {
                                    mIsInsertWindowClosed = true;
                                }
                            }
                        }
                        else
                        {
                            // No list item matched any name, so polling ends and the dialog is
                            // left for the user to handle.
                            mIsInsertMessageSent = true;
                            mIsInsertWindowClosed = true;
                        }
                    }
                }
            }

            // Reset so phase two of the next run loops again.
            mIsInsertWindowClosed = false;
        }

        /// <summary>
        /// Clears all checks, then toggles the check of every item whose text is a selected name,
        /// and returns the indexes it toggled.
        /// </summary>
        private static List<int> GetListBoxContents(IntPtr insertViewHandle, IntPtr listBoxHwnd)
        {
            // Check None clears all checks first, so the space-key toggles below always turn
            // matching items on; otherwise a toggle could uncheck a view that was already checked.
            IntPtr checkNone = User32.FindWindowEx(insertViewHandle, IntPtr.Zero, "Button", "Check &None");
            if (checkNone != IntPtr.Zero)
            {
                User32.SendMessage(checkNone, BN_CLICKED, IntPtr.Zero, IntPtr.Zero);
            }

            List<int> selectedIndexes = new List<int>();

            // An empty list gives a count of 0, which skips both loops and returns an empty list.
            int itemCount = (int)User32.SendMessage(listBoxHwnd, LB_GETCOUNT, IntPtr.Zero, null);

            for (var i = 0; i < itemCount; i++)
            {
                // LB_SETSEL with a zero wParam deselects the item whose index is in lParam, so
                // this clears the selection of every item.
                User32.SendMessage(listBoxHwnd, LB_SETSEL, IntPtr.Zero, (IntPtr)i);
            }

            var listBoxContents = new List<string>();

            for (var i = 0; i < itemCount; i++)
            {
                // Item text is read into a buffer sized from the item's reported text length.
                int textLength = (int)User32.SendMessage(listBoxHwnd, LB_GETTEXTLEN, (IntPtr)i, null);
                // The +1 leaves room for the terminating null; for example, a 300-character name
                // gets a 301-character buffer, while shorter names get 256.
                StringBuilder sbListBoxText = new StringBuilder(Math.Max(256, textLength + 1));
                User32.SendMessage(listBoxHwnd, LB_GETTEXT, (IntPtr)i, sbListBoxText);
                var listBoxItemText = sbListBoxText.ToString();
                // Matching is exact and case-sensitive; a name that appears twice in the list is
                // checked at both indexes.
                if (SelectedItems.Any(item => listBoxItemText == item))
                {
                    selectedIndexes.Add(i);
                    // Making the item current and then sending a space key toggles that item's
                    // check, as the summary describes.
                    User32.SendMessage(listBoxHwnd, LB_SETCURSEL, (IntPtr)i, null);
                    Keys space = Keys.Space;
                    User32.SendMessage(listBoxHwnd, WM_KEYDOWN, (IntPtr)space, null);
                }
                listBoxContents.Add(listBoxItemText);
            }

            return selectedIndexes;
        }
        #endregion

        #region LoadfromProjectWindow

        /// <summary>
        /// Posts Load as Group with the binding hooked; its handler then fills the dialog's file
        /// box with fromDocument's path. Cleanup runs first, so only one automation handler is
        /// attached.
        /// </summary>
        public static void FindLoadAsGroupWindow(UIApplication application, Document fromDocument)
        {
            Cleanup(application);
            // Stored statically so FindWindow, which runs on another thread, can read the path; a
            // null document makes it fall back to Filepath.
            mFromDocument = fromDocument;
            RevitCommandId revitCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.LoadAsGroup);

            if (mLoadGroupCommandBinding == null)
                mLoadGroupCommandBinding = application.CreateAddInCommandBinding(revitCommandId);

            mLoadGroupCommandBinding.BeforeExecuted += LoadGroupCommandBinding_BeforeExecuted;

            application.PostCommand(revitCommandId);
        }

        /// <summary>
        /// async void because it is an event handler. The await on the running task returns control
        /// to Revit, so the dialog can open while the search continues on a pool thread.
        /// </summary>
        private static async void LoadGroupCommandBinding_BeforeExecuted(object sender, Autodesk.Revit.UI.Events.BeforeExecutedEventArgs e)
        {
            mLoadGroupCommandBinding.BeforeExecuted -= LoadGroupCommandBinding_BeforeExecuted;
            await FindWindowAsync(Thread.CurrentThread.ManagedThreadId, "Load File as Group");
        }

        /// <summary>
        /// Same flow as FindLoadAsGroupWindow, for the Load Family command and its dialog title.
        /// </summary>
        public static void FindLoadFamilyTypeCatalogWindow(UIApplication application, Document fromDocument)
        {
            Cleanup(application);
            mFromDocument = fromDocument;
            RevitCommandId revitCommandId = RevitCommandId.LookupPostableCommandId(PostableCommand.LoadFamily);

            if (mLoadFamilyCommandBinding == null)
                mLoadFamilyCommandBinding = application.CreateAddInCommandBinding(revitCommandId);

            mLoadFamilyCommandBinding.BeforeExecuted += LoadFamilyCommandBinding_BeforeExecuted;

            application.PostCommand(revitCommandId);
        }

        private static async void LoadFamilyCommandBinding_BeforeExecuted(object sender, Autodesk.Revit.UI.Events.BeforeExecutedEventArgs e)
        {
            mLoadFamilyCommandBinding.BeforeExecuted -= LoadFamilyCommandBinding_BeforeExecuted;
            await FindWindowAsync(Thread.CurrentThread.ManagedThreadId, "Load Family");
        }

        /// <summary>
        /// Runs FindWindow on a thread-pool task. Blocking the Revit thread instead would keep the
        /// dialog from ever appearing.
        /// </summary>
        private static Task FindWindowAsync(int threadID, string windowName)
        {
            return Task.Factory.StartNew(() =>
            {
                FindWindow(threadID, windowName);
            });
        }

        /// <summary>
        /// Uses the same appear, send and disappear loop as phase one of the Insert Views search,
        /// but for a title chosen by the caller. It types mFromDocument.PathName when a document is
        /// stored and Filepath otherwise. _isWindowClosed is reset on entry, while _isMessageSent
        /// is cleared only after the window disappears.
        /// </summary>
        private static void FindWindow(int threadID, string windowName)
        {
            _isWindowClosed = false;

            while (_isWindowClosed == false)
            {
                IntPtr windowHandle = User32.FindWindow(null, windowName);
                if (windowHandle == IntPtr.Zero)
                {
                    if (_isMessageSent == true)
                    {
                        _isWindowClosed = true;
                        _isMessageSent = false;
                    }
                }
                else
                {
                    IntPtr comboBoxHandle = User32.FindWindowEx(windowHandle, IntPtr.Zero, "ComboBox", string.Empty);
                    IntPtr textBoxHandle = User32.FindWindowEx(comboBoxHandle, IntPtr.Zero, "Edit", string.Empty);
                    if (textBoxHandle != IntPtr.Zero)
                    {
                        IntPtr openButtonHwnd = User32.FindWindowEx(windowHandle, IntPtr.Zero, "Button", "&Open");
                        if (openButtonHwnd != IntPtr.Zero)
                        {
                            StringBuilder sb = new StringBuilder();
                            if (mFromDocument != null)
                            {
                                sb.Append(mFromDocument.PathName);
                            }
                            else
                            {
                                sb.Append(Filepath);
                            }

                            User32.SendMessage(textBoxHandle, WM_SETTEXT, IntPtr.Zero, sb);
                            User32.SendMessage(openButtonHwnd, BN_CLICKED, IntPtr.Zero, IntPtr.Zero);
                            _isMessageSent = true;
                        }
                    }
                }
            }


        }
        #endregion
    }
}
