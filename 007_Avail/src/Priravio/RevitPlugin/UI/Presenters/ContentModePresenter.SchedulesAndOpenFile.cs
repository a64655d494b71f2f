/*
 * Moves content from a browsed Revit file into the active document, or opens that file. It matches
 * dragged drafting views and sheets to views already in the active document, copies selected
 * schedules, hands view insertion to a Revit window helper, opens the file itself, and creates a
 * new project or family from a template. The On... entry points wrap their workers in
 * SetBusy/SetNotBusy and log exceptions instead of rethrowing them. LoadSchedules and OpenFile
 * call ResetDocument before they read _fromDocument. Results go back into item view models through
 * CurrentCopiedId, ItemStatus and ViewModel.TryAddNewItemMapping, and several actions finish by
 * publishing CloseContentWindowEvent.
 */
#nullable disable

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using AVAIL.Infrastructure.Events;
using static Avail.RevitPlugin.UI.Commands.ContentModeCommands;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Events.AvailEvents;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Properties;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Settings = Avail.RevitPlugin.UI.Properties.Settings;
using View = Autodesk.Revit.DB.View;

namespace Avail.RevitPlugin.UI.Presenters;

public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
{
    /// <summary>
    /// Finds each item from GetDraggedViews(_selectedDragItem) among the active document's views by
    /// name, then marks it Exists, stores its new id and records the id mapping. loadedView is
    /// overwritten by every drafting-view or sheet item, so a miss on a later item clears a hit on
    /// an earlier one. Only the last item's result drives the dependent-view pass below.
    /// </summary>
    private void UpdateLoadedView(UIApplication application)
    {

        // The collector keeps only view-independent ViewDrafting and ViewSheet elements, and each
        // OfType lookup below filters it again by class.
        var allDraftingViews = new FilteredElementCollector(application.ActiveUIDocument.Document);
        var filter = new ElementMulticlassFilter(new List<System.Type> { typeof(ViewDrafting), typeof(ViewSheet) });
        allDraftingViews.WherePasses(filter).WhereElementIsViewIndependent();

        View loadedView = null;

        List<ItemViewModel> draggedItems = GetDraggedViews(_selectedDragItem);

        foreach (var draggedItem in draggedItems)
        {
            if (draggedItem.ItemType == ItemType.DraftingView)
            {
                // Drafting views match only on exact equality between ItemTitle and the view name,
                // and the first match is taken.
                loadedView = allDraftingViews.OfType<ViewDrafting>()
                .FirstOrDefault(element => draggedItem.ItemTitle == element.Name);

                if (loadedView != null)
                {
                    draggedItem.CurrentCopiedId = loadedView.Id;
                    draggedItem.ItemStatus = ItemStatus.Exists;
                    // _selectedDragItem is moved to the item just matched, so after the loop it
                    // points at the last item that was found.
                    _selectedDragItem = draggedItem;

                    ViewModel.TryAddNewItemMapping(draggedItem.Id, loadedView.Id);
                }
            }
            else if (draggedItem.ItemType == ItemType.Sheet)
            {
                // Sheet titles are expected as "number - name"; only the part after the first " -
                // " is matched, by substring, against sheet names. For "A101 - Floor Plan" the
                // lookup text is "Floor Plan". A title without the separator finds no sheet.
                string[] sheetTitle = System.Text.RegularExpressions.Regex.Split(draggedItem.ItemTitle, " - ");
                loadedView = sheetTitle.Length < 2 ? null : allDraftingViews.OfType<ViewSheet>()
                    .FirstOrDefault(sheet => sheet.Name.Contains(sheetTitle[1]));

                if (loadedView != null)
                {
                    draggedItem.CurrentCopiedId = loadedView.Id;
                    draggedItem.ItemStatus = ItemStatus.Exists;
                    _selectedDragItem = draggedItem;

                    ViewModel.TryAddNewItemMapping(draggedItem.Id, loadedView.Id);
                }
            }
        }

        // Get all references to the placed view.
        if (loadedView != null)
        {
            // Gathers the ids of callouts, elevations and sections that reference the last matched
            // view, so those dependent items can be marked as present too.
            List<ElementId> allDependentViewIds = new();
            allDependentViewIds.AddRange(loadedView.GetReferenceCallouts().ToList());
            allDependentViewIds.AddRange(loadedView.GetReferenceElevations().ToList());
            allDependentViewIds.AddRange(loadedView.GetReferenceSections().ToList());
            List<ItemViewModel> dependentItems = new();

            foreach (var depViewId in allDependentViewIds)
            {
                var depView = application.ActiveUIDocument.Document.GetElement(depViewId);

                ItemViewModel foundDependentView = null;
                if (depView != null)
                {
                    // Ids that no longer resolve to an element are skipped. So are elements whose
                    // name matches no ItemTitle in ViewModel.Views.
                    foundDependentView = ViewModel.Views.FirstOrDefault(i => i.ItemTitle == depView.Name);
                }

                if (foundDependentView != null)
                {
                    dependentItems.Add(foundDependentView);
                }
            }

            foreach (var item in dependentItems)
            {
                // Dependents are matched again by exact name, but only against drafting views, so
                // a dependent whose view is of another kind keeps its previous status.
                ViewDrafting curView = allDraftingViews.OfType<ViewDrafting>()
                    .FirstOrDefault(element => item.ItemTitle == element.Name);

                if (curView != null)
                {
                    item.CurrentCopiedId = curView.Id;
                    item.ItemStatus = ItemStatus.Exists;
                    ViewModel.TryAddNewItemMapping(item.Id, curView.Id);
                }
            }
        }
    }

    /// <summary>
    /// Runs the insert while the busy state is shown. Any exception is logged, and the busy state
    /// is cleared in every case.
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

    /// <summary>
    /// Once the optional alert is confirmed, builds the list of item names and passes them with the
    /// source file path to the Revit insert-views window helper. It then publishes
    /// CloseContentWindowEvent.
    /// </summary>
    private void InsertViewsFromFile(UIApplication application)
    {
        LOG.Debug(ViewModel.Filename);

        var doc = application.ActiveUIDocument.Document;

        bool continueOperation = true;

        if (Settings.Default.ShowOpenFileAlert)
        {
            var openFileAlertView = new OpenFileAlertView();
            // ShowDialog returns a nullable bool, and a null result counts as a cancel.
            continueOperation = openFileAlertView.ShowDialog() ?? false;

            if (continueOperation)
            {
                // The setting changes only when the user continues. A true OpenFileAlert turns the
                // alert off for later runs, and Save persists that choice.
                Settings.Default.ShowOpenFileAlert = !openFileAlertView.OpenFileAlert;
                Settings.Default.Save();
            }
        }

        if (!continueOperation)
        {
            return;
        }

        // A null selection becomes an empty list, which is still passed on. Each entry is
        // GetItemType() joined directly to the title with no separator added.
        IEnumerable<string> listItems = (ViewModel.GetSelectedItemTypeList() ?? new List<ItemViewModel>()).Select(x => ViewModel.GetItemType() + x.ItemTitle);

        RevitWinAPIUtils.FindInsertViewsWindow(application, ViewModel.Filepath, listItems, true);

        //Close Content Window
        EventAggregator.GetEvent<CloseContentWindowEvent>().Publish();
    }

    private bool CanInsertViewsFromFile()
    {
        return true;
    }

    /// <summary>
    /// Runs the schedule load without a progress handler, so every pdv call inside is skipped.
    /// Cancellation and other exceptions are only logged.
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
    /// Copies the chosen schedules from _fromDocument into the active document, and only when the
    /// source is a project or a project template. pdv is optional: when it is null, no progress is
    /// reported and no cancellation check takes effect.
    /// </summary>
    private void LoadSchedules(UIApplication application, ProgressBarHandler pdv = null)
    {
        LOG.Debug(ViewModel.Filename);

        //Check FileType
        if (!(ViewModel.FileType == RevitFileType.Project ||
            ViewModel.FileType == RevitFileType.ProjectTemplate))
        {
            return;
        }

        ResetDocument(application);

        var doc = application.ActiveUIDocument.Document;

        var listItems = new List<ItemViewModel>();

        foreach (ItemViewModel item in ViewModel.Schedules.SelectedListItems)
        {
            listItems.Add(item);
        }

        // If only one selected, check all
        if (ViewModel.Schedules.Count() == 1)
        {
            listItems = ViewModel.Schedules.ToList();
        }

        // With nothing to load, any progress display is reset and the method returns before a
        // transaction is started.
        if (!listItems.Any())
        {
            pdv?.ProgressMainProcess(0, "Processing");
            pdv?.ProgressSubProcess("");
            return;
        }

        // Cancellation is checked only once, before any change is made to either document.
        if (pdv is { IsCanceled: true })
        {
            throw new OperationCanceledException();
        }

        // get the list of schedules
        var schedules = _fromDocument.GetSchedules(x => listItems.Select(o => o.ItemTitle).Contains(x.Name));

        int selectedSchedulesCount = schedules.Count();

        pdv?.ProgressMainProcess(selectedSchedulesCount, $"Loading {selectedSchedulesCount} Schedules...");

        //keep track of each transaction
        using (TransactionGroup tg = new(_fromDocument, "PRIRAVIO Load Schedules"))
        {
            // The group spans the temporary edits to the source document. The inner transaction is
            // always rolled back, so the source file keeps its original state.
            tg.Start();

            try
            {
                //remove any linked items in Project file, so schedules can be transferred
                using (Transaction tx = new Transaction(_fromDocument, "PRIRAVIO Temporarily Delete Linked Files"))
                {
                    tx.Start();
                    try
                    {
                        // Only the first Revit link is deleted before the copy; any other links
                        // stay in place.
                        var linkedFile = _fromDocument.GetRevitLinks().FirstOrDefault();
                        if (linkedFile != null)
                        {
                            _fromDocument.Delete(linkedFile.Id);
                        }

                        //copy all schedules at one time, instead of 1 by 1 to same Document
                        var idMappings = DuplicateViewUtils.DuplicateSchedules(_fromDocument, schedules, doc);

                        // An empty map counts as one failure for the whole batch. The return still
                        // runs the finally block, so the temporary link deletion is rolled back,
                        // and the group is left without Assimilate.
                        if (idMappings.Count == 0)
                        {
                            _failedItemCount++;
                            return;
                        }

                        // Only pairs whose source id belongs to a requested schedule are applied.
                        // The success count rises only for those that also have a matching item in
                        // ViewModel.Schedules.
                        foreach (var idPair in idMappings.Where(x => schedules.Select(y => y.Id).Contains(x.Key)))
                        {
                            ElementId fromId = idPair.Key;
                            ElementId toId = idPair.Value;

                            var curItem = ViewModel.Schedules.FirstOrDefault(x => x.Id == fromId);
                            if (curItem != null)
                            {
                                curItem.CurrentCopiedId = toId;
                                curItem.ItemStatus = ItemStatus.Exists;
                                pdv?.ProgressSubProcess(curItem.ItemTitle);
                                _successfulItemCount++;

                                ViewModel.TryAddNewItemMapping(fromId, toId);
                            }
                        }

                        // Usage is tracked for every requested schedule, including any that got no
                        // mapping.
                        foreach (var schedule in schedules)
                        {
                            Track("Schedules", "Load", schedule.Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Copy errors are logged and not rethrown, so the outer catch sees only
                        // failures from outside this block.
                        LOG.Error("Error on duplicating schedule. - ERROR ", ex);
                    }
                    finally
                    {
                        // roll back changes done to allow transfer to succeed
                        // but don't commit them
                        tx.RollBack();
                    }
                }

                // The inner transaction has already been rolled back, so merging the group commits
                // no change to the source document.
                tg.Assimilate();

            }
            catch
            {
                // The group is rolled back if starting or rolling back the inner transaction
                // throws.
                tg.RollBack();
            }
        }
    }

    private bool CanPlaceSchedules()
    {
        return true;
    }

    /// <summary>
    /// The content window is closed only when OpenFile returns true.
    /// </summary>
    private void OnOpenFile(UIApplication application)
    {
        try
        {
            SetBusy();
            if (OpenFile(application))
            {
                //Close Content Window
                EventAggregator.GetEvent<CloseContentWindowEvent>().Publish();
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
    }

    /// <summary>
    /// Return true if file is open in Revit
    /// </summary>
    private bool OpenFile(UIApplication application)
    {
        // Returns false only when the user cancels the alert. Every other path returns true, even
        // when neither Revit nor the shell could open the file.
        LOG.Debug(ViewModel.Filename);

        // The dialog is created even when the setting means it will not be shown.
        var openFileAlertView = new OpenFileAlertView();

        var continueOperation = true;

        if (Settings.Default.ShowOpenFileAlert)
        {
            continueOperation = openFileAlertView.ShowDialog() ?? false;

            if (continueOperation)
            {
                Settings.Default.ShowOpenFileAlert = !openFileAlertView.OpenFileAlert;
                Settings.Default.Save();
            }
        }

        if (!continueOperation)
        {
            return false;
        }

        ResetDocument(application);

        // determine what to open up that will be safe for the user to edit
        var FilePath = ViewModel.Filepath;

        // If ResetDocument left no usable source document, the path is replaced with the one from
        // GetTempOrCurrentFilepath. Otherwise ViewModel.Filepath is opened as it is.
        if (_fromDocument == null || !_fromDocument.IsValidObject)
        {
            FilePath = GetTempOrCurrentFilepath();

            // if temp file is equal to current path, make sure it is not currently open so user can edit it.
            if (FilePath == ViewModel.Filepath)
            {
                try
                {
                    // When that path is the file itself, it is first removed from RevitApp's
                    // active documents. A failure here is logged and the open is still attempted.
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
            // Opens the file detached from central with worksets discarded. A local copy created
            // by another user is accepted, and no audit is run.
            OpenOptions openOpts = new OpenOptions
            {
                DetachFromCentralOption = DetachFromCentralOption.DetachAndDiscardWorksets,
                AllowOpeningLocalByWrongUser = true,
                Audit = false
            };

            application.OpenAndActivateDocument(
                ModelPathUtils.ConvertUserVisiblePathToModelPath(FilePath), openOpts, true);
        }
        catch (Exception ex)
        {
            LOG.Error(ex);

            // if opening file in Revit fails, try opening outside of Revit
            try
            {
                // Fallback when Revit cannot open the file: the shell opens it with whatever
                // application is associated with its extension.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(FilePath) { UseShellExecute = true });
            }
            catch (Exception exc)
            {
                LOG.Error(exc);
            }

        }
        finally
        {
            // Runs whether or not the open succeeded. It flags the file as open in the Revit UI
            // and navigates back.
            ViewModel.IsOpenInRevitUI = true;
            BrowseBackCommand.Execute(application);
        }

        return true;
    }

    /// <summary>
    /// Opening is allowed only for file versions the view model marks as supported.
    /// </summary>
    private bool CanOpenFile()
    {
        return ViewModel.IsVersionSupported;
    }

    /// <summary>
    /// For a project or family template, closes the source document without saving and creates a
    /// new document from the template. It saves that document to a path the user picks, or to a
    /// default path, and opens it. Other file types do nothing, but the content window is still
    /// closed, and so it is after an error.
    /// </summary>
    private void LoadProjectWithTemplate(UIApplication application)
    {
        LOG.Debug(ViewModel.Filepath);

        try
        {
            SetBusy();

            if (ViewModel.FileType == RevitFileType.ProjectTemplate)
            {
                _fromDocument.Close(false);

                var doc = application.Application.NewProjectDocument(ViewModel.Filepath);

                // Builds the default path, used when the save dialog is cancelled, from the
                // content's Avaid and the template's base name with ".rvt"; "Office.rte" becomes
                // "Office.rvt".
                var newPath = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid,
                    Path.GetFileNameWithoutExtension(ViewModel.Filepath) + ".rvt", true);

                SaveFileDialog saveFileDialog = new()
                {
                    Filter = @"Revit files (*.rvt)|*.rvt",
                    FilterIndex = 2,
                    RestoreDirectory = true
                };

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    newPath = saveFileDialog.FileName;
                }

                LOG.Debug("New project saved at " + newPath);

                // The new project is written to disk first because the open call below takes the
                // saved path.
                doc.SaveAs(newPath);

                LOG.Debug("Opening and activating new file: " + newPath);

                application.OpenAndActivateDocument(newPath);
            }
            else if (ViewModel.FileType == RevitFileType.FamilyTemplate)
            {
                _fromDocument.Close(false);

                var doc = application.Application.NewFamilyDocument(ViewModel.Filepath);

                // Same default as above but with ".rfa"; "Chair.rft" becomes "Chair.rfa".
                var newPath = RevitApp.CreateTempUpgradePath(ViewModel.ContentDto.Avaid,
                    Path.GetFileNameWithoutExtension(ViewModel.Filepath) + ".rfa", true);

                SaveFileDialog saveFileDialog = new()
                {
                    Filter =
                            @"Revit Family files (*.rfa)|*.rfa",
                    FilterIndex = 2,
                    RestoreDirectory = true
                };

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    newPath = saveFileDialog.FileName;
                }

                LOG.Debug("New family saved from template at " + newPath);

                doc.SaveAs(newPath);

                LOG.Debug("Opening and activating new file: " + newPath);
                application.OpenAndActivateDocument(newPath);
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

        //Close Content Window
        EventAggregator.GetEvent<CloseContentWindowEvent>().Publish();
    }

    private bool CanLoadProjectWithTemplate()
    {
        return true;
    }

    /// <summary>
    /// Runs the sheet load while the busy state is shown. Exceptions are logged, and the busy state
    /// is always cleared.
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
