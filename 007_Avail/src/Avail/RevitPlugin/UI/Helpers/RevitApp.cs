/*
 * Keeps the plugin's process-wide state as static properties, plus a time-ordered cache of
 * content-mode documents. AddOrUpdateActiveDocument stamps each entry with the time it was added.
 * CloseThresholdDocuments and CloseAllDocuments then close entries oldest first through
 * CloseDocument, while RemoveActiveDocument only drops an entry. UIApplication must be set before
 * the document and window members are used; only DocumentsSize tolerates it being null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common.Logging;
using Hydrogen.Net.Core.Models;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class RevitApp
    {
        public static readonly ILog LOG = LogManager.GetLogger("Avail.RevitPlugin.UI");
        public static LocalCredentials Credentials { get; set; } = new LocalCredentials();
        public static bool IsConnected { get; set; } = false;
        public static bool IsFirstLaunchRevitDocument { get; set; } = false;
        public static bool IsAvailCreatingNewDocument { get; set; } = false;
        public static bool IsShowingProjectMode { get; set; } = false;
        public static int CurrentContentCount { get; set; } = 0;
        public static UIApplication UIApplication { get; set; }
        public static UIControlledApplication UIControlledApplication { get; set; }
        public static List<ElementId> AddedElementIds { get; set; } = new List<ElementId>();
        public static int RevitVersion { get; set; }
        public static Version RevitFileVersion { get; set; }
        public static bool IsPromptingForFamily { get; set; }
        public static bool IsBulkLoading { get; set; }
        public static bool IsLoadingFromAvail { get; set; }

        public static bool IsDocumentOpening { get; set; }
        public static bool IsActivatingView { get; set; }


        /// <summary>
        /// Keyed by the time an entry was added, so the first entry is always the oldest.
        /// </summary>
        public static SortedList<DateTime, ContentModeViewModel> ContentModeDocuments { get; set; } = new SortedList<DateTime, ContentModeViewModel>();


        /// <summary>
        /// Yields 0 when UIApplication, its Application or its Documents is null.
        /// </summary>
        public static int DocumentsSize => UIApplication?.Application?.Documents?.Size ?? 0;
        public static bool HasAvailInstalled { get; set; }
        public static bool IsDockablePanelRegistered { get; set; }
        public static ExternalEvent DocOpenedInRevitEvent { get; set; }
        public static ExternalEvent AuthenticationStatusChangeEvent { get; set; }
        public static IntPtr MainWindowHandle => UIApplication.MainWindowHandle;

        public static string LogFileLocation { get; set; }

        

        public static bool ExtensibleStorageEnabled { get; set; } = true;

        public static bool LaunchOnStartup { get; set; } = true;

        public static List<string> CopiedFabricationParts { get; set; } = new List<string>();

        public static List<string> BUILT_IN_TYPE_PARAMETERS = new List<string> { "Assembly Code", "Assembly Description" };

        public static List<BuiltInParameter> BUILT_IN_RFA_PARAMETERS = new List<BuiltInParameter>
        {
            BuiltInParameter.UA_GRP_CONSTRUCTION, BuiltInParameter.DESCRIPTION, BuiltInParameter.URL, BuiltInParameter.ACE_END_PREFIX, BuiltInParameter.ACE_BEG_PREFIX, BuiltInParameter.KEYNOTE_PARAM, BuiltInParameter.MANUFACTURER, BuiltInParameter.HOST_CLASSIFICATION_COLUMN
        };

        public static List<BuiltInParameter> BUILT_IN_RVT_PARAMETERS = new List<BuiltInParameter>
        {
            BuiltInParameter.UA_ROW1, BuiltInParameter.UA_ROW2, BuiltInParameter.UA_ROW3, BuiltInParameter.UA_ROW_COUNT, BuiltInParameter.UA_COUNT, BuiltInParameter.PROJECT_NAME, BuiltInParameter.UA_COL1, BuiltInParameter.UA_COL2, BuiltInParameter.UA_COL3, BuiltInParameter.UA_COL_COUNT, BuiltInParameter.ALL_MODEL_OBJECT_TYPE, BuiltInParameter.UA_CONTEXT_DESCRIPTION, BuiltInParameter.UA_CONTEXT_MARK, BuiltInParameter.UA_MARK, BuiltInParameter.UA_DESCRIPTION, BuiltInParameter.UA_NOTES, BuiltInParameter.UA_UNIQUE_ID, BuiltInParameter.UA_CELL_LINE_WEIGHT, BuiltInParameter.UA_CELL_LINE_COLOR, BuiltInParameter.UA_CELL_LINE_PATTERN, BuiltInParameter.UA_TYPE
        };

        /// <summary>
        /// Keys are lower-case extensions with a leading dot, and the default string comparer is
        /// case-sensitive, so ".RFA" finds no entry.
        /// </summary>
        public static Dictionary<string, RevitFileType> REVIT_FILETYPES = new Dictionary<string, RevitFileType>
        {
            { ".rfa", RevitFileType.Family },
            { ".rvt", RevitFileType.Project },
            { ".rte", RevitFileType.ProjectTemplate },
            { ".rft", RevitFileType.FamilyTemplate},
            { ".lnk", RevitFileType.Shortcut},
            { ".iez", RevitFileType.FabricationService }
        };

        /// <summary>
        /// Closes oldest entries until fewer than five remain. For example, seven entries lead to
        /// three closes and leave four.
        /// </summary>
        public static void CloseThresholdDocuments()
        {
            while (ContentModeDocuments.Count() >= 5)
            {
                CloseDocument();
            }
        }
        /// <summary>
        /// Terminates because CloseDocument removes one entry on each call while any remain.
        /// </summary>
        public static void CloseAllDocuments()
        {
            while (ContentModeDocuments.Count() > 0)
            {
                CloseDocument();
            }
        }
        private static void CloseDocument()
        {
            // On an empty list this yields a default pair with DateTime.MinValue and a null value,
            // which the next check skips.
            var dequeuedDocument = ContentModeDocuments.FirstOrDefault();
            if (dequeuedDocument.Key != default(DateTime) || dequeuedDocument.Value != null)
            {
                try
                {
                    // Only a document with the entry's path and no active view is closed. Such a
                    // document is open in the background, not shown in a window.
                    var documentToClose = UIApplication.Application.Documents
                        .Cast<Document>()
                        .FirstOrDefault(x=>x.PathName == dequeuedDocument.Value.Filepath && x.ActiveView == null);

                    if (documentToClose != null)
                    {
                        // The document the user is looking at is never closed, even if its path
                        // matches.
                        if (documentToClose != UIApplication.ActiveUIDocument?.Document)
                        {
                            // False closes the document without saving changes.
                            documentToClose.Close(false);
                        }
                    }
                    // The view model is disposed even when no matching Revit document was found.
                    dequeuedDocument.Value.Dispose();
                }
                catch (Exception ex)
                {
                    LOG.Warn($"Unable to dequeue document {dequeuedDocument.Value.Filename} - ERROR ", ex);
                }
                // The entry is removed after the try block, so a failed close or dispose still
                // drops it and the closing loops cannot stall on it.
                ContentModeDocuments.Remove(dequeuedDocument.Key);
            }
            
        }

        /// <summary>
        /// Drops the cache entry for the path without closing the Revit document or disposing the
        /// view model.
        /// </summary>
        public static void RemoveActiveDocument(string pathName)
        {
            var existingDocument = ContentModeDocuments.FirstOrDefault(x => x.Value.Filepath == pathName);
            var key = existingDocument.Key;
            if (existingDocument.Value != null)
            {
                ContentModeDocuments.Remove(key);
            }
        }
        /// <summary>
        /// Families, unsupported versions and files that cannot be opened are never cached.
        /// </summary>
        public static void AddOrUpdateActiveDocument(ContentModeViewModel contentModeViewModel)
        {
            if (contentModeViewModel.IsVersionSupported && contentModeViewModel.CanOpenFile && contentModeViewModel.FileType != RevitFileType.Family)
            {
                var existingDocument = ContentModeDocuments.FirstOrDefault(x => x.Value.Filepath == contentModeViewModel.Filepath);
                var key = existingDocument.Key;
                if (existingDocument.Value != null)
                {
                    // Removing and re-adding with DateTime.Now moves an already cached file to the
                    // newest position, so it is closed last.
                    ContentModeDocuments.Remove(key);

                    ContentModeDocuments.Add(DateTime.Now, contentModeViewModel);
                }
                else
                {
                    ContentModeDocuments.Add(DateTime.Now, contentModeViewModel);
                }
            }
            
        }

        /// <summary>
        /// Returns false only when RevitFileVersion lies in the inclusive range given by the two
        /// bounds, and true for any other version.
        /// </summary>
        public static bool IsSafeRevitVersion()
        {
            var minVersion = new Version("16.0.428.0");
            var maxVersion = new Version("16.0.462.0");
            if (minVersion <= RevitFileVersion && RevitFileVersion <= maxVersion)
            {
                return false;
            }
            return true;
        }

        public static bool IsAvailRunning(string programDisplayName)
        {
            // Any process whose name matches counts. GetProcessesByName expects the name without
            // the .exe extension.
            return System.Diagnostics.Process.GetProcessesByName(programDisplayName).ToList().Count > 0;
        }

        /// <summary>
        /// Looks up the WPF root window hosted in Revit's main window handle and brings it to the
        /// front.
        /// </summary>
        public static void ActivateRevitWindow()
        {
            (System.Windows.Interop.HwndSource.FromHwnd(UIApplication.MainWindowHandle).RootVisual as System.Windows.Window).Activate();
        }

        public static bool IsValidURL(string path)
        {
            Uri uriResult;
            return Uri.TryCreate(path, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Any file already at the computed path is deleted, so the caller gets a path with nothing
        /// at it. The directory is created by PathUtils only when createDirectory is true.
        /// </summary>
        public static string CreateTempUpgradePath(string id, string filename, bool createDirectory = false)
        {
            var processPath = Avail.RevitPlugin.UI.Utils.PathUtils.GetTempUpgradePath(id, filename, createDirectory);

            if (System.IO.File.Exists(processPath))
            {
                System.IO.File.Delete(processPath);
            }

            return processPath;
        }


    }
}
