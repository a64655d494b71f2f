/*
 * Exports PNG thumbnails of a project's views, drafting views, sheets and editable families into a
 * per-project folder under the user's thumbnail location. OnStart picks the document to export:
 * the active one, an already-open match for the chosen file, a freshly opened detached copy, or a
 * new project saved from a template. It then sets the image folder and runs the export methods in
 * turn while the progress bar and the Revit ProgressChanged and FailuresProcessing handlers are
 * hooked. View exports change display settings inside a transaction that is rolled back at the
 * end, and family exports open each family for editing and close it without saving. The three
 * static fields carry the chosen document, the document active at start and whether the chosen
 * file was already open, and OnStart, Clear and Track all read them.
 */
#region References

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Events;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Preprocessors;
using Avail.RevitPlugin.UI.ViewModels;
using AVAIL.UI.Core.Commands;
using Avail.RevitPlugin.UI.Utils;
using Hydrogen.Net.Core.Models.Analytics;
using Avail.RevitPlugin.UI.Events.AnalyticsEvents;
using Avail.RevitPlugin.UI.Events.AvailEvents;

#endregion

/// <summary>
/// ThumbnailGeneratorPresenter
/// • Presenter for the Thumbnail Generator.
/// </summary>
namespace Avail.RevitPlugin.UI.Presenters
{
    /// <summary>
    /// Dialog presenter that owns the start, stop and browse commands. Its Closing handler
    /// unregisters those commands, releases any document the run opened and records a stop event.
    /// </summary>
    public class ThumbnailGeneratorPresenter : DialogPresenterBase<Views.ThumbnailGeneratorView, ThumbnailGeneratorViewModel>
    {
        #region Private Members

        /// <summary>
        /// Document whose elements are exported. It is static, so every presenter instance shares
        /// it and it keeps its value after the dialog closes; Clear may close it and publishes
        /// refresh events with it.
        /// </summary>
        static Document ProjectDocument;
        /// <summary>
        /// Document that was active when the run started. Clear reactivates it before closing
        /// ProjectDocument, and Track reads its project information, so it must be set before Track
        /// runs.
        /// </summary>
        static Document CurrentActiveDocument;
        /// <summary>
        /// True when the chosen file was already open in the session, which stops Clear from
        /// closing a document the user had open.
        /// </summary>
        static bool IsReusedDocument;
        /// <summary>
        /// The command instances are kept so that UnregisterCommands removes exactly the objects
        /// that RegisterCommands added.
        /// </summary>
        private ICommand mStartCommand;
        private ICommand mStopCommand;
        private ICommand mBrowseForProjectFileCommand;

        #endregion

        #region Constructor

        public ThumbnailGeneratorPresenter()
        {
            // OnInitialize runs before Closing is hooked, so the closing cleanup applies to every
            // later close of the view.
            LOG.Debug("Constructor");
            OnInitialize();
            View.Closing += BatchImageProcessView_Closing;
        }

        #endregion

        #region Public Methods

        public override void OnInitialize()
        {
            base.OnInitialize();
        }   // OnInitialize

        /// <summary>
        /// Returns false after showing one warning dialog when the user lacks the thumbnail
        /// permission or no thumbnail location is set; returns true with no dialog otherwise.
        /// </summary>
        public bool CheckStatus()
        {
            var canView = true;
            var caption = "Warning!";

            if (!RevitApp.Credentials.CanSeeThumbnailGenerator)
            {
                var errorHeader = "Unauthorized Access";
                var errorMessage = "You do not have sufficient privileges to run the Project Thumbnail Generator.";

                // When the application is not connected, the connection message replaces the
                // permission message, since both cases fail the same permission check.
                if (!RevitApp.IsConnected)
                {
                    errorHeader = "Unable to establish a connection with PRIRAVIO";
                    errorMessage = "The Project Thumbnail Generator requires a connection with the PRIRAVIO desktop application to continue.";
                }

                TaskDialog warning = new TaskDialog(caption)
                {
                    MainInstruction = errorHeader,
                    MainContent = errorMessage,
                    CommonButtons = TaskDialogCommonButtons.Close,
                };
                warning.Show();
                canView = false;
            }

            // The location is checked only when the permission check passed, so at most one dialog
            // is shown per call.
            if (canView && string.IsNullOrEmpty(RevitApp.Credentials.ThumbnailLocation))
            {
                TaskDialog warning = new TaskDialog(caption) { MainInstruction = "There isn't a thumbnail location set for your plan.", MainContent = "Please visit the Manage Portal at https://portal.example/manage/settings to set a thumbnail location, then restart the PRIRAVIO desktop application.", CommonButtons = TaskDialogCommonButtons.Close, };
                warning.Show();
                canView = false;
            }

            return canView;
        }   //CheckStatus

        /// <summary>
        /// Resets the progress bar and view model, then either closes the document the run opened
        /// or asks listeners to refresh thumbnails for ProjectDocument.
        /// </summary>
        public void Clear()
        {
            try
            {
                ProgressBarHandler.Instance.Clear();
                ViewModel.Message = "Cancelling...";
                ViewModel.IsProcessing = false;

                // Closing only applies when a chosen file was opened for the run, not found
                // already open, and another document is still open to fall back to.
                if (ViewModel.CurrentOption == CurrentOption.SelectedFile && !IsReusedDocument && RevitApp.UIApplication.Application.Documents.Size > 1)
                {
                    // Revit does not let the active document be closed through the API, so when
                    // the project document is active the document that was active at start is
                    // opened and activated first.
                    if (RevitApp.UIApplication.ActiveUIDocument.Document.PathName == ProjectDocument.PathName)
                    {
                        RevitApp.UIApplication.OpenAndActivateDocument(CurrentActiveDocument.PathName);
                    }

                    // Closes without saving, which also drops the temporary project created from a
                    // template.
                    ProjectDocument.Close(false);
                }
                else
                {
                    EventAggregator.GetEvent<RefreshThumbnails>().Publish(new RefreshThumbnailsEventArgs { Document = ProjectDocument });
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed so that the dialog's closing handler still runs
                // to the end.
                LOG.Error("Unable to close the project document. ERROR - ", e);
            }
        }   // Clear

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the folder ThumbnailLocation\projectTitle and creates it if missing; for example
        /// "C:\Thumbs" and "Tower" give "C:\Thumbs\Tower". The path and title are stored on the
        /// view model for later export paths. It returns false after showing an error dialog on any
        /// failure, and a caller passing canRun false always gets false back.
        /// </summary>
        private bool SetImageDirectory(bool canRun = true)
        {
            var projectTitle = RevitThumbnail.GetSourceProjectTitle(ProjectDocument, ViewModel.ProjectFilepath);
            var directoryPath = Path.Combine(RevitApp.Credentials.ThumbnailLocation, projectTitle);

            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }
            
                // ImageDirectory and ProjectFilename are set only after the folder exists; every
                // export method and image path reads them.
                ViewModel.ImageDirectory = directoryPath;
                ViewModel.ProjectFilename = projectTitle;
            }
            catch (IOException ioex)
            {
                TaskDialog warning = new TaskDialog("ERROR") { MainInstruction = "Unable to create thumbnail directory.", MainContent = "Insufficent write privileges to the project source directory: \n " + directoryPath, CommonButtons = TaskDialogCommonButtons.Close };
                warning.Show();
                canRun = false;

                LOG.Error($"Insufficent write privileges to the project source directory: \n {directoryPath}", ioex);
            }
            catch (Exception e)
            {
                TaskDialog warning = new TaskDialog("ERROR") { MainInstruction = "An unknown error has occurred.", CommonButtons = TaskDialogCommonButtons.Close };
                warning.Show();
                canRun = false;

                LOG.Error("AN unknown error has occurred. ERROR - ", e);
            }

            return canRun;
        }   // SetImageDirectory

        #endregion

        #region Commands

        /// <summary>
        /// Each field is assigned inside the Register call so that the same instance can be
        /// unregistered later.
        /// </summary>
        public override void RegisterCommands()
        {
            ThumbnailGeneratorCommands.StartCommand.Register(mStartCommand = new CommandBase(OnStart, CanStart));
            ThumbnailGeneratorCommands.StopCommand.Register(mStopCommand = new CommandBase(OnStop, CanStop));
            ThumbnailGeneratorCommands.BrowseForProjectFileCommand.Register(mBrowseForProjectFileCommand = new CommandBase(OnBrowseForProjectFile, CanBrowseForProjectFile));
        }   // RegisterCommands

        public override void UnregisterCommands()
        {
            ThumbnailGeneratorCommands.StartCommand.Unregister(mStartCommand);
            ThumbnailGeneratorCommands.StopCommand.Unregister(mStopCommand);
            ThumbnailGeneratorCommands.BrowseForProjectFileCommand.Unregister(mBrowseForProjectFileCommand);
        }   // UnregisterCommands

        /// <summary>
        /// Unregisters commands first so that no command fires while the run is being cleaned up.
        /// </summary>
        private void BatchImageProcessView_Closing(object sender, CancelEventArgs e)
        {
            // Disabled Commands
            UnregisterCommands();
            Clear();

            // Track dereferences CurrentActiveDocument, so when no run has set it, the currently
            // active document is used.
            if (CurrentActiveDocument == null)
            {
                CurrentActiveDocument = RevitApp.UIApplication.ActiveUIDocument.Document;
            }

            Track("Thumbnail Generator", "Stop", "Stop");
        }   // BatchImageProcessView_Closing

        /// <summary>
        /// Keeps batch exports from stopping on failures. It deletes every warning, then lets each
        /// remaining failure that offers a resolution be resolved by detaching elements.
        /// </summary>
        private void Application_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            // Get the accessor which lets us get information about
            // the failure and also let's us change the state of 
            // the transactions to resolve it.
            FailuresAccessor failuresAccessor = e.GetFailuresAccessor();

            // We just want to remove all of the warnings
            failuresAccessor.DeleteAllWarnings();

            // Anything that is added to be deleted is ok.
            IList<FailureMessageAccessor> failList = failuresAccessor.GetFailureMessages();

            // Clearing after rollback and turning off forced modal handling stop Revit from
            // showing a failure dialog that would halt the unattended run.
            FailureHandlingOptions failOptions = failuresAccessor.GetFailureHandlingOptions();

            // We want to turn off process failures after the 
            // rollback has taken place.
            failOptions.SetClearAfterRollback(true);
            failOptions.SetForcedModalHandling(false);

            failuresAccessor.SetFailureHandlingOptions(failOptions);

            foreach (FailureMessageAccessor failure in failList)
            {
                if (failure.HasResolutions())
                {
                    failure.SetCurrentResolutionType(FailureResolutionType.DetachElements);
                    failuresAccessor.ResolveFailure(failure);
                }
            }
        }   // Application_FailuresProcessing

        /// <summary>
        /// Forwards user cancellation to Revit and turns Revit's graphics-generation captions into
        /// sub-progress steps.
        /// </summary>
        private void Application_ProgressChanged(object sender, Autodesk.Revit.DB.Events.ProgressChangedEventArgs e)
        {
            try
            {
                // Only cancellable operations can be stopped; for other operations the caption is
                // still processed.
                if (e.Cancellable && ProgressBarHandler.Instance.IsCanceled)
                {
                    e.Cancel();
                    return;
                }

                // For example, the caption "Generating graphics for Level 1" yields the item name
                // "Level 1".
                if (e.Caption.StartsWith("Generating graphics for "))
                {
                    var itemName = e.Caption.Replace("Generating graphics for ", string.Empty).Trim();
                    // Revit raises several events for the same item, so progress advances only
                    // when the item name changes.
                    if (ViewModel.ItemName != itemName)
                    {
                        ViewModel.ItemName = itemName;
                        ProgressBarHandler.Instance.ProgressSubProcess(e.Caption);
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error("Unable to update progress changed. ERROR - ", ex);
            }
        }

        /// <summary>
        /// Picks the document to process, exports the chosen categories and then releases the
        /// failure handler. IsLoadingFromAvail stays true for the whole run and is reset even
        /// after an exception.
        /// </summary>
        private void OnStart()
        {
            // The flag is raised before any document is opened or created, and it is cleared on
            // every exit path below.
            RevitApp.IsLoadingFromAvail = true;
            // Both fields default to the active document; the selected-file branch may replace
            // ProjectDocument.
            ProjectDocument = RevitApp.UIApplication.ActiveUIDocument.Document;
            CurrentActiveDocument = RevitApp.UIApplication.ActiveUIDocument.Document;
            IsReusedDocument = false;

            try
            {
                if (ViewModel.CurrentOption == CurrentOption.SelectedFile)
                {
                    // A template cannot be exported directly, so a new project is created from it
                    // and saved to a temporary path.
                    if (Path.GetExtension(ViewModel.ProjectFilepath) == ".rte")
                    {
                        CreateProjectFromTemplate(ViewModel.ProjectFilepath);
                    }
                    else
                    {
                        // Reusing an open document avoids opening the same file twice, and
                        // IsReusedDocument tells Clear to leave that document open.
                        var document = this.FindOpenDocumentByName(RevitApp.UIApplication, ViewModel.ProjectFilepath);
                        if (document is object)
                        {
                            ProjectDocument = document;
                            IsReusedDocument = true;
                        }
                        else
                        {
                            // The file is opened detached from its central model with worksets
                            // kept, and a local copy owned by another user may still be opened.
                            OpenOptions openOptions = new OpenOptions()
                            {
                                DetachFromCentralOption = DetachFromCentralOption.DetachAndPreserveWorksets,
                                AllowOpeningLocalByWrongUser = true,
                            };
                            ProjectDocument = RevitApp.UIApplication.Application.OpenDocumentFile(ModelPathUtils.ConvertUserVisiblePathToModelPath(ViewModel.ProjectFilepath), openOptions);
                        }
                    }
                }
                else
                {
                    // With the current-document option, an active template is also turned into a
                    // temporary project first.
                    if (Path.GetExtension(ProjectDocument.PathName) == ".rte")
                    {
                        CreateProjectFromTemplate(ProjectDocument.PathName);
                    }
                }

                // The handler is attached before any transaction runs so that failures during the
                // exports are resolved without prompts.
                ProjectDocument.Application.FailuresProcessing += Application_FailuresProcessing;

                // Update the project filepath
                ViewModel.ProjectFilepath = ProjectDocument.PathName;

                // When the folder cannot be created, the handler is unhooked, the flag is reset
                // and the view is closed; closing also runs Clear through the Closing handler.
                if (!SetImageDirectory())
                {
                    ProjectDocument.Application.FailuresProcessing -= Application_FailuresProcessing;
                    RevitApp.IsLoadingFromAvail = false;
                    View.Close();
                    return;
                }

                Track("Thumbnail Generator", "Start", "Start");
                // Update the view
                ViewModel.IsProcessing = true;
                // The dialog is hidden during the run and the progress bar takes its place.
                View.Hide();

                // Counts the enabled categories to size the main progress; for example, views and
                // sheets checked gives n = 2.
                var n = new List<bool>
                {
                    ViewModel.IncludeViews,
                    ViewModel.IncludeDraftingViews,
                    ViewModel.IncludeSheets,
                    ViewModel.IncludeFamilies
                }.Where(c => c).Count();

                ProgressBarHandler.Instance.Clear();
                ProgressBarHandler.Instance.Show($"Exporting Project Thumbnails: {ViewModel.ProjectFilename}");
                ProgressBarHandler.Instance.NextCommand(n, "Processing");

                // ProgressChanged is hooked only around the view, drafting view and sheet exports;
                // ExportFamilies reports its own sub-progress.
                ProjectDocument.Application.ProgressChanged += Application_ProgressChanged;
                if (ViewModel.IncludeViews)
                {
                    ExportViews();
                }
                if (ViewModel.IncludeDraftingViews)
                {
                    ExportDraftingViews();
                }
                if (ViewModel.IncludeSheets)
                {
                    ExportSheets();
                }
                // Unhooked before the family export, which opens separate family documents.
                ProjectDocument.Application.ProgressChanged -= Application_ProgressChanged;

                if (ViewModel.IncludeFamilies)
                {
                    ExportFamilies();
                }

                ViewModel.IsProcessing = false;
                ProgressBarHandler.Instance.IsComplete = true;
                ProgressBarHandler.Instance.Close();
            }
            catch (Exception e)
            {
                // Any exception ends the run and is only logged; the cleanup below runs on both
                // paths.
                LOG.Error("General exception occurred - ERROR ", e);
            }

            ProjectDocument.Application.FailuresProcessing -= Application_FailuresProcessing;
            RevitApp.IsLoadingFromAvail = false;
        }   //OnStart

        /// <summary>
        /// Creates a project from the template and saves it to a temporary path named after the
        /// template, so "Office.rte" becomes "Office.rvt". Saving gives the document a path and
        /// title, which the image directory and file names depend on.
        /// </summary>
        private void CreateProjectFromTemplate(string templateFilepath)
        {
            var document = RevitApp.UIApplication.Application.NewProjectDocument(templateFilepath);

            var temporaryPath = PathUtils.GetTempUpgradePath("Thumbnail Generator", Path.GetFileNameWithoutExtension(templateFilepath) + ".rvt", true);
            document.SaveAs(temporaryPath);
            ProjectDocument = document;
        }   // CreateProjectFromTemplate

        private bool CanStart()
        {
            return true;
        }   // CanStart

        private void OnStop()
        {
        }   // OnStop

        private bool CanStop()
        {
            return true;
        }   // CanStop

        /// <summary>
        /// Opens a file picker that starts in the folder of the current path with the current file
        /// preselected. FilterIndex is 1-based, so 3 selects the entry that shows both .rvt and
        /// .rte files. The path changes only when the user confirms.
        /// </summary>
        private void OnBrowseForProjectFile()
        {
            // Create Browser
            OpenFileDialog dlg = new OpenFileDialog
            {
                //Store initial directory
                InitialDirectory = Path.GetDirectoryName(ViewModel.ProjectFilepath),
                Filter = "Revit Projects|*.rvt|Revit Project Templates|*.rte|Supported Revit files|*.rvt;*.rte;",
                FilterIndex = 3,
                RestoreDirectory = true,
                Multiselect = false,
                CheckFileExists = true,
                FileName = ViewModel.ProjectFilepath
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ViewModel.ProjectFilepath = dlg.FileName;
            }
        }   // OnBrowseForProjectFile

        private bool CanBrowseForProjectFile()
        {
            return true;
        }   // CanBrowseForProjectFile

        #endregion

        #region Export Methods

        /// <summary>
        /// Exports non-template 3D, plan and section views into the "Views" subfolder. Views are
        /// skipped when their image already exists and only new elements are wanted, or when
        /// IsEmptyView reports them empty; the rest are restyled and exported in one call.
        /// Cancellation is checked before and after collecting.
        /// </summary>
        private void ExportViews()
        {
            if (ProgressBarHandler.Instance.IsCanceled)
            {
                return;
            }

            var projectViews = new FilteredElementCollector(ProjectDocument);
            var thumbnailFilter = new ElementMulticlassFilter(
                new List<Type>
                {
                    typeof(View3D),
                    typeof(ViewPlan),
                    typeof(ViewSection)
                });
            // WherePasses and WhereElementIsViewIndependent narrow the collector itself, so the
            // returned value need not be kept.
            projectViews
                .WherePasses(thumbnailFilter)
                .WhereElementIsViewIndependent();

            var views = projectViews.OfType<View>().Where(x => !x.IsTemplate).ToList();

            if (!views.Any())
            {
                return;
            }

            if (ProgressBarHandler.Instance.IsCanceled)
            {
                return;
            }

            var subDirectory = Path.Combine(ViewModel.ImageDirectory, "Views");
            if (!Directory.Exists(subDirectory))
            {
                Directory.CreateDirectory(subDirectory);
            }

            var ignoredViews = new List<View>();
            // The display changes need an open transaction; rolling it back afterwards leaves the
            // project's views unchanged.
            using (Transaction t = new Transaction(ProjectDocument, "PRIRAVIO Export Views"))
            {
                t.Start();
                foreach (var view in views)
                {
                    var path = RevitThumbnail.GetViewImagePath(ProjectDocument, ViewModel.ProjectFilename, "Views", view);
                    if (ViewModel.IsOnlyNewElements && File.Exists(path))
                    {
                        ignoredViews.Add(view);
                        continue;
                    }
                    // IsEmptyView returns true only for drafting views, so this check never
                    // removes views of these three classes.
                    if (IsEmptyView(ProjectDocument, view))
                    {
                        ignoredViews.Add(view);
                        continue;
                    }

                    ModifyViewDisplayStyle(view);
                }

                //Ignore views that already have a thumbnail
                views = views.Except(ignoredViews).ToList();

                // The progress step size uses the count left after skipped views are removed.
                ProgressBarHandler.Instance.ProgressMainProcess(views.Count, $"Exporting {views.Count} Views...");
                if (views.Count > 0) Track("Thumbnail Generator", "Export Views", "Export Views", views.Count);
                
                try
                {
                    ExportViewsToImages(ProjectDocument, subDirectory, views);
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to export views - ERROR ", ex);
                }

                // Rolling back after the export undoes the style changes, so the images carry the
                // new styles while the project does not.
                t.RollBack();
            }

            return;
        }   // ExportViews

        /// <summary>
        /// Same flow as ExportViews for drafting views, written to the "Drafting Views" subfolder.
        /// Here IsEmptyView can drop views that contain at most one element.
        /// </summary>
        private void ExportDraftingViews()
        {
            if (ProgressBarHandler.Instance.IsCanceled)
            {
                return;
            }

            var projectDraftingViews = new FilteredElementCollector(ProjectDocument);
            var thumbnailFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewDrafting) });
            projectDraftingViews.WherePasses(thumbnailFilter).WhereElementIsViewIndependent();

            var draftingViews = projectDraftingViews.OfType<View>().Where(x => !x.IsTemplate).ToList();

            if (!draftingViews.Any())
            {
                return;
            }

            if (ProgressBarHandler.Instance.IsCanceled)
            {
                return;
            }

            var subDirectory = Path.Combine(ViewModel.ImageDirectory, "Drafting Views");
            if (!Directory.Exists(subDirectory))
            {
                Directory.CreateDirectory(subDirectory);
            }

            var ignoredViews = new List<View>();
            using (Transaction t = new Transaction(ProjectDocument, "PRIRAVIO Export Drafting Views"))
            {
                t.Start();
                foreach (var view in draftingViews)
                {
                    var path = RevitThumbnail.GetViewImagePath(ProjectDocument, ViewModel.ProjectFilename, "Drafting Views", view);
                    if (ViewModel.IsOnlyNewElements && File.Exists(path))
                    {
                        ignoredViews.Add(view);
                        continue;
                    }
                    if (IsEmptyView(ProjectDocument, view))
                    {
                        ignoredViews.Add(view);
                        continue;
                    }

                    ModifyViewDisplayStyle(view);
                }

                //Ignore views that already have a thumbnail
                draftingViews = draftingViews.Except(ignoredViews).ToList();

                ProgressBarHandler.Instance.ProgressMainProcess(draftingViews.Count, $"Exporting {draftingViews.Count} Drafting Views...");
                if (draftingViews.Count > 0) Track("Thumbnail Generator", "Export Drafting Views", "Export Drafting Views", draftingViews.Count);

                try
                {
                    ExportViewsToImages(ProjectDocument, subDirectory, draftingViews.Cast<View>().ToList());
                }
                catch (Exception ex)
                {
                    LOG.Error("Failed to export drafting views. - ERROR ", ex);
                }

                t.RollBack();
            }

            return;
        }   // ExportDraftingViews

        /// <summary>
        /// Same flow for sheets, skipping placeholder sheets. Because the subfolder name ends in
        /// "Sheets", ExportViewsToImages fits these images vertically at a fixed pixel size.
        /// </summary>
        private void ExportSheets()
        {
            if (ProgressBarHandler.Instance.IsCanceled)
            {
                return;
            }

            var projectViewSheets = new FilteredElementCollector(ProjectDocument);
            var thumbnailFilter = new ElementMulticlassFilter(new List<Type> { typeof(ViewSheet) });
            projectViewSheets.WherePasses(thumbnailFilter).WhereElementIsViewIndependent();

            var viewSheets = projectViewSheets.OfType<ViewSheet>().Where(x => !x.IsPlaceholder).ToList();

            if (viewSheets.Count > 0)
            {
                if (ProgressBarHandler.Instance.IsCanceled)
                {
                    return;
                }

                var subDirectory = Path.Combine(ViewModel.ImageDirectory, "Sheets");
                if (!Directory.Exists(subDirectory))
                {
                    Directory.CreateDirectory(subDirectory);
                }

                var ignoredViews = new List<ViewSheet>();
                using (Transaction t = new Transaction(ProjectDocument, "PRIRAVIO Export Sheets"))
                {
                    t.Start();
                    foreach (var view in viewSheets)
                    {
                        var path = RevitThumbnail.GetViewImagePath(ProjectDocument, ViewModel.ProjectFilename, "Sheets", view);
                        if (ViewModel.IsOnlyNewElements && File.Exists(path))
                        {
                            ignoredViews.Add(view);
                            continue;
                        }
                        if (IsEmptyView(ProjectDocument, view))
                        {
                            ignoredViews.Add(view);
                            continue;
                        }

                        ModifyViewDisplayStyle(view);
                    }

                    //Ignore views that already have a thumbnail
                    viewSheets = viewSheets.Except(ignoredViews).ToList();

                    ProgressBarHandler.Instance.ProgressMainProcess(viewSheets.Count, $"Exporting {viewSheets.Count} Sheets...");
                    if (viewSheets.Count > 0) Track("Thumbnail Generator", "Export Sheets", "Export Sheets", viewSheets.Count);

                    try
                    {
                        ExportViewsToImages(ProjectDocument, subDirectory, viewSheets.Cast<View>().ToList());
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("Failed to export sheets - ERROR ", ex);
                    }

                    t.RollBack();
                }
            }

            return;
        }   // ExportSheets

        /// <summary>
        /// Exports one image per editable, non-in-place family into the "Families" subfolder.
        /// Cancellation is checked before each family, and each family's errors are logged so that
        /// one failure does not stop the rest.
        /// </summary>
        private void ExportFamilies()
        {
            if (ProgressBarHandler.Instance.IsCanceled)
            {
                return;
            }

            var families = new List<Family>((new FilteredElementCollector(ProjectDocument)).OfClass(typeof(Family)).Cast<Family>().Where(x => x.IsEditable && !x.IsInPlace));
            ViewModel.Message = $"Exporting {families.Count} Families...";

            int familyProgress = 0;
            var totalFamilies = families.Count;
            ProgressBarHandler.Instance.ProgressMainProcess(totalFamilies, ViewModel.Message);
            if (totalFamilies > 0) Track("Thumbnail Generator", "Export Families", "Export Families", totalFamilies);

            foreach (var family in families)
            {
                if (ProgressBarHandler.Instance.IsCanceled)
                {
                    return;
                }

                ViewModel.ItemName = family.Name;
                familyProgress++;
                // The caption uses the same prefix that Application_ProgressChanged looks for in
                // Revit's captions.
                var name = "Generating graphics for " + family.Name;
                ProgressBarHandler.Instance.ProgressSubProcess(name);

                try
                {
                    ExportFamilyToImage("Families", family);
                }
                catch (Exception ex)
                {
                    LOG.Error($"Failed to export family image. name: {family.Name} - ERROR ", ex);
                }
            }

            return;
        }   // ExportFamilies

        /// <summary>
        /// For 3D views, sets the graphics style parameter to the user's chosen visual style. Then,
        /// for any view whose display style can change and that has a silhouette edge style, it
        /// turns on smooth edges. Callers run it inside an open transaction, and each failure is
        /// logged as a warning and does not stop the export.
        /// </summary>
        private void ModifyViewDisplayStyle(View view)
        {
            if (view.ViewType == ViewType.ThreeD)
            {
                try
                {
                    view.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set((int)ViewModel.VisualStyle);
                }
                catch (Exception e)
                {
                    LOG.Warn($"Unable to set Graphics Style for view: {view.Name} - ERROR ", e);
                }
            }

            try
            {
                if (view.CanModifyDisplayStyle())
                {
                    var displayModel = view.GetViewDisplayModel();
                    if (displayModel.SilhouetteEdgesGStyleId != ElementId.InvalidElementId)
                    {
                        displayModel.SmoothEdges = true;
                        view.SetViewDisplayModel(displayModel);
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Warn($"Unable to set ViewDisplayModel for view: {view.Name} - ERROR ", e);
            }
        }

        /// <summary>
        /// Exports all the given views in one ExportImage call. The options use
        /// "&lt;ProjectFilename&gt;.png" in the subfolder as the file path, fit to page at 100
        /// percent zoom and the user's resolution. Sheets fit vertically at the fixed 1024 size,
        /// while other views fit horizontally at the user's pixel size.
        /// </summary>
        private void ExportViewsToImages(Document doc, string subDirectory, IList<View> views)
        {
            var filename = ViewModel.ProjectFilename + ".png";
            var path = Path.Combine(subDirectory, filename);
            ImageExportOptions imageExportOptions = new ImageExportOptions
            {
                FilePath = path,
                FitDirection = subDirectory.EndsWith("Sheets") ? FitDirectionType.Vertical : FitDirectionType.Horizontal,
                HLRandWFViewsFileType = ImageFileType.PNG,
                ShadowViewsFileType = ImageFileType.PNG,
                ImageResolution = ViewModel.Resolution,
                ShouldCreateWebSite = false,
                ExportRange = ExportRange.SetOfViews,
                Zoom = 100,
                ZoomType = ZoomFitType.FitToPage,
                PixelSize = (int)(subDirectory.EndsWith("Sheets") ? PixelSize.Q1024 : ViewModel.PixelSize)
            };
            imageExportOptions.SetViewsAndSheets(views.Select(x => x.Id).ToList());

            // When Revit rejects the path, nothing is exported and no error is logged.
            if (ImageExportOptions.IsValidFileName(path))
            {
                try
                {
                    doc.ExportImage(imageExportOptions);
                }
                catch (Exception ex)
                {
                    LOG.Error("Error on exporting views: - ERROR ", ex);
                }
            }
        }   // ExportViewsToImages

        /// <summary>
        /// Writes one PNG for a family by opening it in the family editor, picking or creating a
        /// view, adjusting it and exporting it. All edits are rolled back and the family document
        /// is closed without saving.
        /// </summary>
        private void ExportFamilyToImage(string subDirectory, Family family)
        {
            var imagePath = RevitThumbnail.GetFamilyImagePath(ProjectDocument, ViewModel.ProjectFilename, subDirectory, family);
            // With only-new enabled, a family whose image already exists is skipped before its
            // document is opened.
            if (ViewModel.IsOnlyNewElements && File.Exists(imagePath))
            {
                return;
            }
            // When built-in elements are excluded, a family whose first type returns a 100 by 100
            // preview image is skipped, and any error in this check also skips the family.
            if (ViewModel.IsExcludingBuiltInElements)
            {
                try
                {
                    var ids = family.GetFamilySymbolIds();
                    if (ids.Count > 0)
                    {
                        var symbol = ProjectDocument.GetElement(ids.First()) as FamilySymbol;
                        const int size = 100;
                        var rectangle = new Size(size, size);
                        if (symbol.GetPreviewImage(rectangle) is object)
                        {
                            return;
                        }
                    }
                }
                catch
                {
                    return;
                }
            }

            var category = family.FamilyCategory;

            // Tag and annotation families take the partial-scale path: their scale is left alone,
            // lighting and electrical categories are hidden, and the image fits vertically.
            var isPartialScale = category.IsTagCategory || category.CategoryType == CategoryType.Annotation;
            var bestFit = FitDirectionType.Horizontal;
            var isNon3DTheme = false;

            Document doc = null;
            try
            {
                // doc is assigned inside the using expression so that the finally block can close
                // it; if EditFamily throws, doc stays null.
                using (Transaction transaction = new Transaction(doc = ProjectDocument.EditFamily(family), "PRIRAVIO T1"))
                {
                    var imageFilepath = string.Empty;
                    var directoryPath = Path.Combine(ViewModel.ImageDirectory, subDirectory);

                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }

                    try
                    {
                        // The image is named after the family document title; for example
                        // "Chair.rfa" gives "Chair.png".
                        var filename = Path.GetFileNameWithoutExtension(doc.Title) + ".png";
                        imageFilepath = Path.Combine(directoryPath, filename);
                    }
                    catch (IOException ioex)
                    {

                    }
                    catch (Exception e)
                    {

                    }

                    transaction.Start();

                    // The document is regenerated before its preview settings and views are read.
                    doc.Regenerate();

                    var pS = doc.GetDocumentPreviewSettings();
                    // viewId starts as the family's preview view; only the no-3D-view path below
                    // changes it.
                    var viewId = pS.PreviewViewId;

                    //Try to use the 3D view instead (The Revit editor uses 3D by default if at least one 3D view exists) 
                    var thumbs3D = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().Where(x => !x.IsTemplate).ToList();
                    // A 3D view whose name contains "{3D}" is preferred over the first 3D view
                    // found.
                    View3D thumb3D = thumbs3D.FirstOrDefault(x => x.Name.Contains("{3D}"));
                    View3D thumb = thumbs3D.FirstOrDefault();

                    if (thumb3D != null)
                    {
                        thumb = thumb3D;
                    }

                    // With no 3D view, a temporary isometric view is created from the first
                    // three-dimensional view family type, and isNon3DTheme marks this case.
                    if (thumb == null)
                    {
                        var temp3DViewType = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).OfType<ViewFamilyType>().FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
                        thumb = View3D.CreateIsometric(doc, temp3DViewType.Id);
                        viewId = thumb.Id;
                        isNon3DTheme = true;

                        // Walls, floors, ceilings, roofs and the viewer volume of interest are
                        // hidden in the new view so that host geometry does not fill the image.
                        var hideElements = new FilteredElementCollector(doc, thumb.Id)
                        .Where(e => e.Category is object && (e.Category.Id == new ElementId(BuiltInCategory.OST_Walls) ||
                        e.Category.Id == new ElementId(BuiltInCategory.OST_Floors) ||
                        e.Category.Id == new ElementId(BuiltInCategory.OST_Ceilings) ||
                        e.Category.Id == new ElementId(BuiltInCategory.OST_Roofs) || e.Category.Id == new ElementId(BuiltInCategory.OST_ViewerVolumeOfInterest)));
                        if (hideElements.Any())
                        {
                            thumb.HideElements(hideElements.Select(e => e.Id).ToList());
                        }
                    }

                    // Use the first matching view that is not a template
                    if (isNon3DTheme)
                    {
                        // When none of these views exists, viewId keeps the id of the new
                        // isometric view.
                        foreach (var fNon3D in new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>().Where(fNon3D => fNon3D.ViewType == ViewType.FloorPlan || fNon3D.ViewType == ViewType.EngineeringPlan || fNon3D.ViewType == ViewType.Elevation || fNon3D.ViewType == ViewType.Section || (fNon3D.ViewType == ViewType.DrawingSheet && !fNon3D.IsTemplate)))
                        {
                            if (!fNon3D.IsTemplate)
                            {
                                viewId = fNon3D.Id;
                                break;
                            }
                        }
                    }

                    // When the preview setting holds no view and a 3D view was found, viewId stays
                    // invalid and no image is exported.
                    if (viewId != ElementId.InvalidElementId)
                    {
                        var view = doc.GetElement(viewId) as View;

                        if (!isPartialScale)
                        {
                            // Scale is set to 1 only for non-annotation families that already had
                            // a 3D view.
                            if (!isNon3DTheme)
                            {
                                view.Scale = 1;
                            }
                        }
                        else
                        {
                            var hideCategoryParameter = new List<ElementId>()
                            {
                                new ElementId(BuiltInCategory.OST_LightingDevices),
                                new ElementId(BuiltInCategory.OST_LightingFixtures),
                                new ElementId(BuiltInCategory.OST_ElectricalCircuit),
                                new ElementId(BuiltInCategory.OST_LightingFixtureSource),
                                new ElementId(BuiltInCategory.OST_ElectricalFixtures),
                            };

                            // The categories are hidden temporarily, and the rollback below
                            // discards the change.
                            view.HideCategoriesTemporary(hideCategoryParameter);
                        }

                        try
                        {
                            var viewDispModelParam = view.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE);

                            // Entourage and Plantings categories get the fixed style value 6
                            // instead of the user's visual style.
                            if (category.Name.Contains("Entourage") || category.Name.Contains("Plantings"))
                            {
                                viewDispModelParam.Set(6);
                            }
                            else
                            {
                                viewDispModelParam.Set((int)this.ViewModel.VisualStyle);
                            }
                        }
                        catch (Exception e)
                        {
                            LOG.Error($"Error on setting VisualStyle for family: {family.Name}, type: {subDirectory} - ERROR ", e);
                        }

                        if (isPartialScale)
                        {
                            bestFit = FitDirectionType.Vertical;
                        }

                        // The document is regenerated so that the scale, visibility and style
                        // changes take effect before the export.
                        doc.Regenerate();

                        // Set image export options
                        var imageExportOptions = new ImageExportOptions
                        {
                            FilePath = imageFilepath,
                            FitDirection = bestFit,
                            HLRandWFViewsFileType = ImageFileType.PNG,
                            ShadowViewsFileType = ImageFileType.PNG,
                            ImageResolution = ViewModel.Resolution,
                            ShouldCreateWebSite = false,
                            ExportRange = ExportRange.SetOfViews,
                            Zoom = 100,
                            ZoomType = ZoomFitType.FitToPage,
                            PixelSize = (int)ViewModel.PixelSize
                        };

                        imageExportOptions.SetViewsAndSheets(new List<ElementId>{ viewId });

                        if (ImageExportOptions.IsValidFileName(imageFilepath))
                        {
                            try
                            {
                                doc.ExportImage(imageExportOptions);
                            }
                            catch(Exception ex)
                            {
                                LOG.Error($"Error on exporting family thumbnail for family: {family.Name}, type: {subDirectory} - ERROR ", ex);
                            }
                        }
                    }

                    // The rollback uses failure options that carry the preprocessor and clear
                    // after rollback, so no edit stays in the family document.
                    var failOps = transaction.GetFailureHandlingOptions();
                    var failPreProcessor = new DiscardWarningsPreprocessor();
                    failOps.SetFailuresPreprocessor(failPreProcessor);
                    failOps.SetClearAfterRollback(true);
                    transaction.RollBack(failOps);
                }
            }
            catch 
            {
            
            }
            finally
            {
                // The family document is closed without saving on every path, including when
                // EditFamily itself failed.
                doc?.Close(false);
            }
        }   // ExportFamilyToImage

        /// <summary>
        /// Returns true only for a drafting view whose view-scoped collector holds at most one
        /// element; for example, a collector count of 1 means empty and 2 means not empty. Every
        /// other view type returns false.
        /// </summary>
        private bool IsEmptyView(Document document, View view)
        {
            var isEmpty = false;

            if (view.ViewType == ViewType.DraftingView)
            {
                using (var elementsCollector = new FilteredElementCollector(document, view.Id))
                {
                    if (elementsCollector.Count() <= 1)
                    {
                        isEmpty = true;
                    }
                }
            }

            return isEmpty;
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Find current open document in the app.
        /// </summary>
        /// <param name="fullPathName"></param>
        /// <returns></returns>
        Document FindOpenDocumentByName(UIApplication application, string fullPathName)
        {
            // Returns the open document whose path equals fullPathName. Otherwise it returns one
            // whose file name matches, either directly or after removing "_detached", so
            // "Tower_detached.rvt" matches "Tower.rvt". It returns null when nothing matches.
            Document documentExact = null, documentClose = null;

            foreach (Document document in application.Application.Documents)
            {
                if (document.PathName == fullPathName)
                {
                    documentExact = document;
                }
                else if (Path.GetFileName(document.PathName) == Path.GetFileName(fullPathName))
                {
                    // When several documents match closely, the last one enumerated wins, while an
                    // exact match always takes precedence.
                    documentClose = document;
                }
                else if (Path.GetFileName(document.PathName).Replace("_detached", string.Empty) == Path.GetFileName(fullPathName).Replace("_detached", string.Empty))
                {
                    documentClose = document;
                }
            }

            return documentExact ?? documentClose;
        }   // FindOpenDocumentByName

        /// <summary>
        /// Publishes an analytics activity tagged with CurrentActiveDocument's project details. The
        /// number defaults to "Unknown" and the id to the empty Guid string, and a null label
        /// becomes empty.
        /// </summary>
        private void Track(string category, string action, string label, int value = 1, string elementName = null, string custom = null, bool isUserActivity = false)
        {
            var revitNumber = "Unknown";
            var projectUniqueId = Guid.Empty.ToString();
            var projectTitle = CurrentActiveDocument.Title;
            // Errors while reading project information are ignored, leaving the title and the
            // defaults in place.
            try
            {
                projectTitle = CurrentActiveDocument.Title;
                if (CurrentActiveDocument.ProjectInformation is object)
                {
                    revitNumber = CurrentActiveDocument.ProjectInformation.Number;
                    projectUniqueId = CurrentActiveDocument.ProjectInformation.UniqueId;
                    projectTitle = CurrentActiveDocument.ProjectInformation.Name;
                }
            }
            catch
            {

            }

            // A project id stored through AvailRevitSchema replaces the project information's
            // UniqueId when one is found.
            if (AvailRevitSchema.TryGetProjectId(CurrentActiveDocument, out var projectId))
                projectUniqueId = projectId.ToString();

            var usage = new PluginEventActivity(action, category, label ?? string.Empty, value, isUserActivity)
            {
                SourceMode = "Thumbnail Generator",
                ProjectUniqueID = projectUniqueId,
                ProjectName = projectTitle,
                ProjectNumber = revitNumber,
                ElementName = elementName,
                PluginCustom = custom
            };

            EventAggregator.GetEvent<SendAnalytics>().Publish(
                new SendAnalyticsEventArgs
                {
                    Content = null,
                    Activity = usage
                });
        }   // Track
        #endregion
    }   // ThumbnailGeneratorPresenter
}   // Priravio.RevitPlugin.UI.Presenters
