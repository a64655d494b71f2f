/*
 * Runs the content-mode actions that either pull items from a source Revit file into the active
 * document or open that file directly. Each `On…` handler sets the presenter busy, calls its
 * worker, logs any exception and clears the busy state in `finally`. `UpdateLoadedView` links
 * dragged drafting views and sheets to elements already in the active document by name, then
 * repeats this for the views they reference. `LoadSchedules` copies the selected schedules out of
 * `_fromDocument`, and `OpenFile` and `LoadProjectWithTemplate` open the file or build a new
 * document from a template.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.Plugin;
using AVAIL.Infrastructure.Events;
using Avail.Revit.Integration.UI;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events.PriravioEvents;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Properties;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Avail.RevitPlugin.UI.ViewModels;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Marks dragged items that already exist in the active document as `Exists`, stores the
        /// matched element id and records the source-to-target mapping, then does the same for
        /// drafting views that the last match refers to.
        /// </summary>
        private void UpdateLoadedView(UIApplication application)
        {
            var viewCollector = new FilteredElementCollector(application.ActiveUIDocument.Document);

            // Only drafting views and sheets are candidates, so other view kinds are never matched
            // here.
            var filter = new ElementMulticlassFilter(new List<Type> { typeof(ViewDrafting), typeof(ViewSheet) });

            // Both calls narrow the collector in place, leaving only non-view-specific drafting
            // views and sheets for the name lookups below.
            viewCollector.WherePasses(filter).WhereElementIsViewIndependent();

            // Each dragged item overwrites this variable, so only the last item's result drives
            // the reference pass; if that last item found nothing, the pass is skipped even when
            // earlier items matched.
            View? loadedView = null;

            foreach (var draggedItem in GetDraggedViews(_selectedDragItem))
            {
                if (draggedItem.ItemType == ItemType.DraftingView)
                {
                    // Exact, case-sensitive name equality; the first drafting view with the same
                    // name wins.
                    loadedView = viewCollector.OfType<ViewDrafting>().FirstOrDefault(element => draggedItem.ItemTitle == element.Name);
                    if (loadedView != null)
                    {
                        draggedItem.CurrentCopiedId = loadedView.Id;
                        draggedItem.ItemStatus = ItemStatus.Exists;
                        // The matched item also becomes the current drag selection, so with
                        // several matches the last one is kept.
                        _selectedDragItem = draggedItem;
                        ViewModel.TryAddNewItemMapping(draggedItem.Id, loadedView.Id);
                    }
                }
                else if (draggedItem.ItemType == ItemType.Sheet)
                {
                    // Sheet titles are split on " - ", and the second part is matched as a
                    // substring of existing sheet names. A title without that separator finds no
                    // sheet.
                    var sheetTitle = Regex.Split(draggedItem.ItemTitle, " - ");

                    // For example, "A101 - Floor Plan" splits into ["A101", "Floor Plan"], and the
                    // first sheet whose name contains "Floor Plan" is taken. With "A - B - C" only
                    // "B" is used.
                    loadedView = sheetTitle.Length < 2 ? null : viewCollector.OfType<ViewSheet>().FirstOrDefault(sheet => sheet.Name.Contains(sheetTitle[1]));
                    if (loadedView != null)
                    {
                        draggedItem.CurrentCopiedId = loadedView.Id;
                        draggedItem.ItemStatus = ItemStatus.Exists;
                        _selectedDragItem = draggedItem;
                        ViewModel.TryAddNewItemMapping(draggedItem.Id, loadedView.Id);
                    }
                }
            }

            if (loadedView != null)
            {
                // Callout, elevation and section references are gathered into one id list, in that
                // order.
                var referencedLoadedViewsIds = loadedView.GetReferenceCallouts().ToList();
                referencedLoadedViewsIds.AddRange(loadedView.GetReferenceElevations().ToList());
                referencedLoadedViewsIds.AddRange(loadedView.GetReferenceSections().ToList());

                var referencedLoadedViews = new List<ItemViewModel>();
                foreach (var referenceViewId in referencedLoadedViewsIds)
                {
                    var referencedView = application.ActiveUIDocument.Document.GetElement(referenceViewId);
                    // Stays null when the id no longer resolves to an element in the active
                    // document.
                    ItemViewModel? view = null!;
                    if (referencedView != null)
                        view = ViewModel.Views.FirstOrDefault(i => i.ItemTitle == referencedView.Name);

                    if (view != null)
                        referencedLoadedViews.Add(view);
                }

                foreach (var item in referencedLoadedViews)
                {
                    // Referenced items are only ever matched against drafting views, never sheets.
                    var refView = viewCollector.OfType<ViewDrafting>().FirstOrDefault(element => item.ItemTitle == element.Name);
                    if (refView != null)
                    {
                        item.CurrentCopiedId = refView.Id;
                        item.ItemStatus = ItemStatus.Exists;
                        ViewModel.TryAddNewItemMapping(item.Id, refView.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Busy-state wrapper; errors from the insert are logged and swallowed, so the caller never
        /// sees them.
        /// </summary>
        private void OnInsertViewsFromFile(UIApplication application)
        {
            try
            {
                SetBusy();
                InsertViewsFromFile(application);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private void InsertViewsFromFile(UIApplication application)
        {
            LOG.Debug(ViewModel.Filename);
            // Reads the active document without using it, so a missing active UI document fails
            // here, before any dialog appears.
            _ = application.ActiveUIDocument.Document;

            // When the alert setting is on, the user must confirm the dialog before anything is
            // inserted.
            if (Settings.Default.ShowOpenFileAlert)
            {
                var alertWindow = new OpenFileAlertView();             

                var result = alertWindow.ShowDialog();
                // The dialog returns a nullable bool; only an explicit true continues, while false
                // or a closed window (null) aborts.
                if (result != null && (bool)result)
                {
                    // A ticked `OpenFileAlert` box turns off future alerts, and the setting is
                    // saved straight away so it persists.
                    Settings.Default.ShowOpenFileAlert = !alertWindow.OpenFileAlert;
                    Settings.Default.Save();
                }
                else
                {
                    return;
                }
            }         

            // A null selection becomes an empty list. Each title is prefixed with the item-type
            // string, and the sequence is only evaluated when consumed.
            var viewTitles = (ViewModel.GetSelectedItemTypeList() ?? new List<ItemViewModel>()).Select(x => ViewModel.GetItemType() + x.ItemTitle);
            RevitWinAPIUtils.FindInsertViewsWindow(application, ViewModel.Filepath, viewTitles, true);
            // Closes the content window once the insert window has been handed the file path and
            // titles.
            EventAggregator.GetEvent<CloseContentWindowEvent>().Publish();
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool CanInsertViewsFromFile() => true;

        /// <summary>
        /// Busy-state wrapper; it passes no progress handler, so the cancel and progress paths in
        /// `LoadSchedules` stay inactive here.
        /// </summary>
        private void OnLoadSchedules(UIApplication application)
        {
            try
            {
                SetBusy();
                LoadSchedules(application);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Copies selected schedules from `_fromDocument` into the active document, updates their
        /// list items and counts successes and failures. `pdv` is optional progress and
        /// cancellation reporting.
        /// </summary>
        private void LoadSchedules(UIApplication application, ProgressBarHandler? pdv = null)
        {
            LOG.Debug(ViewModel.Filename);
            // Schedules are only loaded from projects and project templates; other file types
            // return silently.
            if (ViewModel.FileType != RevitFileType.Project && ViewModel.FileType != RevitFileType.ProjectTemplate) return;         

            // `ResetDocument` runs before the active document is read, and `_fromDocument` is used
            // after it.
            this.ResetDocument(application);
            Document oDoc = application.ActiveUIDocument.Document;

            var listItems = new List<ItemViewModel>();
            foreach (var listItem in ViewModel.Schedules.SelectedListItems)
            {
                listItems.Add(listItem);
            }

            // If the source offers exactly one schedule, that schedule is loaded whatever the
            // selection was.
            if (ViewModel.Schedules.Count() == 1)
            {
                listItems = ViewModel.Schedules.ToList();
            }

            // With nothing to load, the progress display is reset and nothing else happens.
            if (!listItems.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            if (pdv?.IsCanceled == true)
                throw new OperationCanceledException();

            // Source schedules are chosen by exact name against the selected titles, so every
            // source schedule sharing a selected name is included.
            var schedules = _fromDocument.GetSchedules(x => listItems.Select(o => o.ItemTitle).Contains(x.Name));
            
            pdv?.ProgressMainProcess(schedules.Count(), $"Loading {schedules.Count()} Schedules...");            

            // The group and the inner transaction run on the source document, not the target
            // `oDoc`.
            using var tr = new TransactionGroup(_fromDocument, "PRIRAVIO Load Schedules");
            tr.Start();
            try
            {
                using var t = new Transaction(_fromDocument, "PRIRAVIO Temporarily Delete Linked Files");
                t.Start();
                try
                {
                    // Only the first Revit link is removed before duplication.
                    var linkedFile = _fromDocument.GetRevitLinks().FirstOrDefault();
                    if (linkedFile != null)
                        _fromDocument.Delete(linkedFile.Id);

                    Dictionary<ElementId, ElementId> duplicateSchedules = DuplicateViewUtils.DuplicateSchedules(_fromDocument, schedules, oDoc);

                    // An empty result counts as a single failure for the whole batch and returns
                    // before `Assimilate`, with the inner `finally` still rolling back.
                    if (duplicateSchedules.Count == 0)
                    {
                        _failedItemCount++;
                        return;
                    }

                    // Only pairs whose key is one of the requested source ids are applied; the
                    // list item is found by comparing its `Id` directly with the source
                    // `ElementId`.
                    foreach (var item in duplicateSchedules.Where(x => schedules.Select(y => y.Id).Contains(x.Key)))
                    {
                        var fromId = item.Key;
                        var toId = item.Value;
                        var scheduleToLoad = ViewModel.Schedules.FirstOrDefault(x => x.Id == fromId);
                        if (scheduleToLoad != null)
                        {
                            scheduleToLoad.CurrentCopiedId = toId;
                            scheduleToLoad.ItemStatus = ItemStatus.Exists;
                            pdv?.ProgressSubProcess(scheduleToLoad.ItemTitle);
                            // The success count goes up once per list item updated, not once per
                            // duplicated element.
                            _successfulItemCount++;
                            ViewModel.TryAddNewItemMapping(fromId, toId);
                        }
                    }
                    // Usage is tracked for every requested schedule, whether or not it was copied.
                    foreach (var schedule in schedules)
                    {
                        Track("Schedules", "Load", schedule.Name, 1);
                    }
                }
                catch (Exception ex)
                {
                    // Duplication errors are logged and not rethrown, so the outer `catch` only
                    // sees failures from the group or transaction calls.
                    LOG.Error("Error on duplicating schedule. - ERROR ", ex);
                }
                finally
                {
                    t.RollBack(); // restore the linked files we temporarily removed.
                }

                // The inner transaction was rolled back, so assimilating merges no lasting change
                // into the source document.
                tr.Assimilate();
            }
            catch
            {
                tr.RollBack();
            }
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool CanPlaceSchedules() => true;

        /// <summary>
        /// The content window is closed only when `OpenFile` reports that the user went ahead.
        /// </summary>
        private void OnOpenFile(UIApplication application)
        {
            try
            {
                SetBusy();
                if (OpenFile(application))
                    EventAggregator.GetEvent<CloseContentWindowEvent>().Publish();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Returns false only when the user declines the alert dialog; once past that point it
        /// returns true even if both opening attempts fail.
        /// </summary>
        private bool OpenFile(UIApplication application)
        {
            LOG.Debug(ViewModel.Filename);

            var alertWindow = new OpenFileAlertView();
            var result = true;
            if (Settings.Default.ShowOpenFileAlert)
            {
                // A dialog closed without an answer yields null, which `GetValueOrDefault` treats
                // as false.
                result = alertWindow.ShowDialog().GetValueOrDefault();
                if (result)
                {
                    Settings.Default.ShowOpenFileAlert = !alertWindow.OpenFileAlert;
                    Settings.Default.Save();
                }
            }
            if (!result)
            {
                return false;
            }            

            ResetDocument(application);

            var revitFilepath = ViewModel.Filepath;
            // Without a valid source document, the path comes from `GetTempOrCurrentFilepath`
            // instead of the view model.
            if (_fromDocument is null || !_fromDocument.IsValidObject)
            {
                revitFilepath = GetTempOrCurrentFilepath();
                if (revitFilepath == ViewModel.Filepath)
                {
                    // the user might have opened the previous version so that is in ActiveDocuments.
                    try
                    {
                        RevitApp.RemoveActiveDocument(ViewModel.Filepath);
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("ActiveDocuments - ERROR ", ex);
                    }
                }
            }

            try
            {
                // Opens detached from central with worksets discarded, allows a local file owned
                // by another user, and skips the audit.
                OpenOptions openOptions = new OpenOptions();
                openOptions.DetachFromCentralOption = DetachFromCentralOption.DetachAndDiscardWorksets;               
                openOptions.AllowOpeningLocalByWrongUser = true;
                openOptions.Audit = false;

                application.OpenAndActivateDocument(ModelPathUtils.ConvertUserVisiblePathToModelPath(revitFilepath),
                    openOptions,
                    true);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
                try
                {
                    // As a fallback the path is passed to the shell, which opens it with whatever
                    // program is associated with the file type.
                    Process.Start(revitFilepath);
                }
                catch (Exception exx)
                {
                    LOG.Error(exx);
                }
            }
            finally
            {
                // Runs even when opening failed, so the view is always flagged as open and the
                // list always browses back.
                ViewModel.IsOpenInRevitUI = true;
                ContentModeListCommands.BrowseBackCommand.Execute(application);                           
            }

            return true;
        }

        /// <summary>
        /// Opening is only offered for files whose Revit version is supported.
        /// </summary>
        private bool CanOpenFile() => ViewModel.IsVersionSupported;

        /// <summary>
        /// For project and family templates, closes the source document, creates a new document
        /// from the template, saves it and opens it. Any other file type only toggles the busy
        /// state and closes the window.
        /// </summary>
        private void LoadProjectWithTemplate(UIApplication application)
        {
            LOG.Debug(ViewModel.Filepath);
            try
            {
                SetBusy();
                if (ViewModel.FileType == RevitFileType.ProjectTemplate)
                {
                    // The source document is closed without saving before the new document is
                    // created.
                    _fromDocument!.Close(false);
                    var doc = application.Application.NewProjectDocument(ViewModel.Filepath);
                    // The default save path is a temporary upgrade path named after the template
                    // with a `.rvt` extension; it is used when the save dialog is cancelled.
                    var projectFilepath = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid, Path.GetFileNameWithoutExtension(ViewModel.Filepath) + ".rvt", true);

                    var saveDialog = new System.Windows.Forms.SaveFileDialog
                    {
                        Filter = @"Revit files (*.rvt)|*.rvt",
                        FilterIndex = 2,
                        RestoreDirectory = true,
                    };

                    if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        projectFilepath = saveDialog.FileName;
                    }

                    var options = new SaveAsOptions();
                    // Overwriting lets a second run reuse the same temporary path without failing.
                    options.OverwriteExistingFile = true;
                    LOG.Debug("New project saved at " + projectFilepath);
                    doc.SaveAs(projectFilepath, options);
                    LOG.Debug("Opening and activating new file: " + projectFilepath);
                    application.OpenAndActivateDocument(projectFilepath);
                }                 
                else if (ViewModel.FileType == RevitFileType.FamilyTemplate)
                {
                    _fromDocument!.Close(false);
                    var doc = application.Application.NewFamilyDocument(ViewModel.Filepath);
                    // Same flow as the project branch, but with a family document and a `.rfa`
                    // default name.
                    var projectFilepath = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid, Path.GetFileNameWithoutExtension(ViewModel.Filepath) + ".rfa", true);

                    var saveDialog = new System.Windows.Forms.SaveFileDialog
                    {
                        Filter = @"Revit Family files (*.rfa)|*.rfa",
                        FilterIndex = 2,
                        RestoreDirectory = true,
                    };

                    if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        projectFilepath = saveDialog.FileName;
                    }

                    var options = new SaveAsOptions();
                    options.OverwriteExistingFile = true;
                    LOG.Debug("New family saved from template at " + projectFilepath);
                    doc.SaveAs(projectFilepath, options);
                    LOG.Debug("Opening and activating new file: " + projectFilepath);
                    application.OpenAndActivateDocument(projectFilepath);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();               
            }
            
            // Published outside the `try`, so the content window closes even after a logged error.
            EventAggregator.GetEvent<CloseContentWindowEvent>().Publish();
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool CanLoadProjectWithTemplate() => true;

        /// <summary>
        /// Busy-state wrapper for `LoadSheets`; exceptions are logged and not passed to the caller.
        /// </summary>
        private void OnLoadSheets(UIApplication application)
        {
            try
            {
                SetBusy();
                LoadSheets(application);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }
    }
}
