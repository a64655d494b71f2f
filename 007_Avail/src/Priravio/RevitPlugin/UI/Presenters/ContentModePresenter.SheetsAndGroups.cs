/*
 * Copies sheets, groups and assemblies from the source document held in _fromDocument into the
 * active Revit document, and saves the icon size setting. Each load method first calls
 * ResetDocument, then matches the chosen list items to source elements by id or by name. It copies
 * them through DuplicateViewUtils or ElementTransformUtils, and then marks the matching item view
 * models as Exists with their CurrentCopiedId. Results are counted in _successfulItemCount and
 * _failedItemCount, and progress goes to an optional ProgressBarHandler. Two FailuresProcessing
 * handlers clear or resolve Revit failure messages so that copies can commit without dialogs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Commands;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Document = Autodesk.Revit.DB.Document;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region Methods - Event Handlers - Copy Sheets

        /// <summary>
        /// Loads the chosen sheets from the source document, with a different path for placeholder
        /// sheets, project files and templates, then asks Revit to show a copied sheet. A
        /// cancellation request seen before the copy starts is raised as
        /// OperationCanceledException, so the caller must handle it.
        /// </summary>
        private void LoadSheets(UIApplication application, ProgressBarHandler pdv = null)
        {
            LOG.Debug(ViewModel.Filename ?? "");

            // Any other file type returns here without touching the progress bar.
            if (ViewModel.FileType != RevitFileType.Project && ViewModel.FileType != RevitFileType.ProjectTemplate)
            {
                return; // Not supported or maybe its a Revit File already loaded to Model
            }

            //Reset Document each time to handle in-session modifications
            ResetDocument(application);

            var document = application.ActiveUIDocument.Document;

            var sheets = _fromDocument.GetSheets();
            var duplicateDTOs = new List<ViewSheet>();

            // Cancellation is checked only at this point; once copying has started, a cancel
            // request does not stop the loop below.
            if (pdv != null && pdv.IsCanceled)
            {
                throw new OperationCanceledException();
            }

            // Filter to all sheets or only a selected item
            var itemViewModels = ViewModel.Sheets.Count() == 1
                ? ViewModel.Sheets.ListItems
                : ViewModel.Sheets.SelectedListItems.Cast<ItemViewModel>();

            // When the sheet list holds exactly one entry, that entry is used whether or not it is
            // selected; otherwise only selected items are used. NonEditable items are skipped in
            // both cases.
            foreach (var listItem in itemViewModels.Where(x => x.ItemStatus != ItemStatus.NonEditable))
            {
                // Matching is by ElementId, so a list item with no source sheet of that id is
                // dropped without being counted as failed.
                var viewSheet = sheets.FirstOrDefault(s => s.Id == listItem.Id);
                if (viewSheet != null)
                {
                    duplicateDTOs.Add(viewSheet);
                }
            }

            // With nothing to copy, the progress display is reset and no view change is requested.
            if (!duplicateDTOs.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            // Maps each source sheet id to the id of its copy. The branch for a project file and
            // the branch for a template assign it. SetSheetAsActiveView runs only when it has
            // entries.
            var result = new Dictionary<ElementId, ElementId>();

            // If even one chosen sheet is a placeholder, the whole batch is duplicated with
            // DuplicateOption.Duplicate and the user is not prompted.
            if (duplicateDTOs.Any(s => s.IsPlaceholder))
            {
                // Auto duplicate if any are placeholders
                var dtos = new List<ViewSheetDTO>();

                foreach (var vs in duplicateDTOs)
                {
                    dtos.Add(new ViewSheetDTO(vs, DuplicateOption.Duplicate));
                }

                //Doesn't matter about the view option here. Placeholders only have Duplicate option.
                var ret = DuplicateViewUtils.DuplicateSheets(_fromDocument, dtos, application.ActiveUIDocument.Document, false);
                // Only sheets whose source id is a key in the returned map are tracked; list item
                // status and counters are not updated in this branch.
                foreach (var s in dtos.Where(x => ret.ContainsKey(x.ViewSheet.Id)))
                {
                    Track("Sheets", "Load", s.ViewSheet.Name, 1, s.ViewSheet.Name);
                }
            }
            else if (ViewModel.FileType == RevitFileType.Project)
            {
                // Copy from project, prompt user "are you sure" if file already exists
                if (ViewModel.GetSelectedItemTypeList().Count > 0)
                {
                    // Each sheet first goes through the duplicate warning prompt; a sheet is
                    // copied only when the prompt returns true, using the option held in the
                    // returned dto.
                    var results = new List<ViewSheetDTO>();
                    foreach (var vs in duplicateDTOs)
                    {
                        if (RevitService.PromptDuplicateSheetWarning(application, vs, out var dto))
                        {
                            results.Add(dto);
                        }
                    }

                    // The progress total counts only sheets the user confirmed, not every chosen
                    // sheet.
                    pdv?.ProgressMainProcess(results.Count(), $"Loading {results.Count()} Sheets...");

                    result = DuplicateViewUtils.DuplicateSheets(_fromDocument, results, application.ActiveUIDocument.Document, false);

                    // GetAllItems looks across all item lists, so any item whose Id is a key in
                    // the map is marked Exists. Only items of type Sheet are tracked.
                    var loadedSheets = ViewModel.GetAllItems().Where(x => result.ContainsKey(x.Id)).ToList();
                    foreach (var fi in loadedSheets)
                    {
                        fi.ItemStatus = ItemStatus.Exists;
                        pdv?.ProgressSubProcess(fi.ItemSubTitle);
                        fi.CurrentCopiedId = result[fi.Id];
                        if (fi.ItemType == ItemType.Sheet)
                        {
                            Track("Sheets", "Load", fi.ItemTitle);
                        }

                        _successfulItemCount++;
                    }
                }
                else
                {
                    pdv?.ProgressMainProcess(0, "Processing");
                    pdv?.ProgressSubProcess("");
                }
            }
            else
            {
                // In the template branch, sheets are copied one at a time with the Duplicate
                // option and no prompt.
                pdv?.ProgressMainProcess(duplicateDTOs.Count(), $"Loading {duplicateDTOs.Count()} Sheets...");

                foreach (var vs in duplicateDTOs)
                {
                    // Don't copy duplicates
                    var fi = ViewModel.Sheets.FirstOrDefault(x => x.Id == vs.Id);
                    // Only items still marked New are copied, so a sheet already loaded in this
                    // session is not copied a second time.
                    if (fi.ItemStatus == ItemStatus.New)
                    {
                        var dtos = new List<ViewSheetDTO>() { new ViewSheetDTO(vs, DuplicateOption.Duplicate) };
                        // result is replaced on every call, so after the loop it holds only the
                        // mapping of the last sheet copied, and that sheet is the one shown.
                        result = DuplicateViewUtils.DuplicateSheets(_fromDocument, dtos, application.ActiveUIDocument.Document, false);
                        if (result.ContainsKey(vs.Id))
                        {
                            var id = result[vs.Id];
                            if (fi != null)
                            {
                                fi.CurrentCopiedId = id;
                                fi.ItemStatus = ItemStatus.Exists;
                                pdv?.ProgressSubProcess(fi.ItemSubTitle);
                                _successfulItemCount++;
                            }
                            else
                            {
                                _failedItemCount++;
                            }
                        }

                        // Tracking runs for every New sheet, even when its id is missing from the
                        // returned map.
                        Track("Sheets", "Load", vs.Name);
                    }
                }
            }

            //If sheet was loaded to project, set as active view
            if (result.Count > 0)
            {
                SetSheetAsActiveView(application, result);
            }
        }

        /// <summary>
        /// Looks in the active document for a sheet whose id is one of the copied ids and requests
        /// a view change to it. Any error is logged and not rethrown, so a sheet that loaded but
        /// cannot be shown does not undo the load.
        /// </summary>
        private void SetSheetAsActiveView(UIApplication application, Dictionary<ElementId, ElementId> loadSheetResult)
        {
            try
            {
                var sheet = application.ActiveUIDocument.Document.GetSheet(x => loadSheetResult.Values.Contains(x.Id));
                if (sheet != null)
                {
                    application.ActiveUIDocument.RequestViewChange(sheet);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Unable to set active sheet to new view. ERROR ", e);
            }
        }

        /// <summary>
        /// Leaves the load sheets command always enabled.
        /// </summary>
        private bool CanLoadSheets()
        {
            return true;
        }

        #endregion

        #region Methods - Event Handlers - Copy Groups

        /// <summary>
        /// Handles GroupCopyEvent to Load Selected Groups from document specified.
        /// </summary>
        private void OnLoadGroups(UIApplication application)
        {
            // Sets the busy state around the load; any exception is logged and swallowed, and
            // finally clears the busy state even after a failure.
            try
            {
                SetBusy();
                LoadGroups(application);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Copies each selected group type, together with its attached detail group types. Each
        /// group gets its own transaction, and all of them sit inside one transaction group.
        /// </summary>
        private void LoadGroups(UIApplication application, ProgressBarHandler pdv = null)
        {
            //Reset Document each time to handle in-session modifications
            ResetDocument(application);

            var toDocument = application.ActiveUIDocument.Document;

            LOG.Debug("CopyGroups started on File: " + ViewModel.Filename);

            // Only selected items are used here, unlike the single-entry rule for sheets.
            var items = ViewModel.Groups.SelectedListItems.Cast<ItemViewModel>().ToList();

            var groups = _fromDocument.GetGroups();

            // When the source has no groups, the progress display is reset and nothing is opened
            // in the target document.
            if (!groups.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            pdv?.ProgressMainProcess(items.Count(), $"Loading {items.Count()} Groups...");

            // The outer group lets the separate per-group transactions be merged into one undo
            // step by Assimilate at the end.
            using var transactionGroup = new TransactionGroup(toDocument, "PRIRAVIO Copy Groups Transaction");
            transactionGroup.Start();

            foreach (var item in items)
            {
                // Cancelling stops at the next item; groups already committed stay and are still
                // assimilated.
                if (pdv != null && pdv.IsCanceled)
                {
                    break;
                }

                // Only source elements that are GroupType instances are copied; any other element
                // with a matching id is skipped.
                var groupType = groups.FirstOrDefault(g => item.Id == g.Id);
                if (groupType != null && groupType is GroupType grp)
                {
                    // If the active document already holds a group with the item's
                    // CurrentCopiedId, no copy is attempted; copiedIds then stays empty, so the
                    // error is logged and the transaction is rolled back.
                    var currentGroup = application.ActiveUIDocument.Document.GetGroup(g => g.Id == item.CurrentCopiedId);

                    var grpIds = new List<ElementId>() {grp.Id};

                    // Get list of any group's attached detail groups and add to select list for copy/paste
                    var detailGroupIds = grp.GetAvailableAttachedDetailGroupTypeIds();
                    // Attached detail group types go into the same CopyElements call, so they
                    // arrive with the model group.
                    if (detailGroupIds.Count > 0)
                    {
                        grpIds.AddRange(detailGroupIds);
                    }

                    using var transaction = new Transaction(toDocument, "PRIRAVIO Copy Groups");

                    transaction.Start();
                    
                    var opts = new CopyPasteOptions();
                    // Sets the handler used when copied type names clash with types already in the
                    // target.
                    opts.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                    ICollection<ElementId> copiedIds = new List<ElementId>();

                    if (currentGroup == null)
                    {
                        try
                        {
                            // This only works to copy groups to project 
                            copiedIds = ElementTransformUtils.CopyElements(_fromDocument, grpIds, toDocument, Transform.Identity, opts);
                        }
                        catch (Exception e)
                        {
                            LOG.Error("Unable to copy group - ERROR ", e);
                        }
                    }

                    // The first returned id is taken as the copied group. It is used for tracking,
                    // for the item's CurrentCopiedId and for the id mapping.
                    if (copiedIds.Count > 0)
                    {
                        var copiedGroup = toDocument.GetElement(copiedIds.First());
                        if (copiedGroup != null)
                        {
                            Track("Groups", "Load", copiedGroup.Name);

                            var fi = ViewModel.Groups.ListItems.FirstOrDefault(x => x.Id == grp.Id);
                            if (fi != null)
                            {
                                //Set to existing in project
                                fi.CurrentCopiedId = copiedGroup.Id;
                                fi.ItemStatus = ItemStatus.Exists;
                                pdv?.ProgressSubProcess(fi.ItemTitle);
                                _successfulItemCount++;
                                // Records the mapping from the source group type id to the copied
                                // element id.
                                ViewModel.TryAddNewItemMapping(grp.Id, copiedGroup.Id);
                            }
                            else
                            {
                                _failedItemCount++;
                            }
                        }

                        // The transaction commits whenever something was copied, even when no list
                        // item matched and the failure counter was raised.
                        transaction.Commit();
                    }
                    else
                    {
                        LOG.Error(
                            $"CopyGroups failed to copy elements to project. File: {_fromDocument.PathName}, Group:{grp.Name}, GroupId: {grp.Id}");
                        transaction.RollBack();
                    }
                }
            }

            // Merges the committed per-group transactions into one undo step.
            transactionGroup.Assimilate();
        }

        private bool CanCopyGroups()
        {
            return true;
        }

        private void OnLoadAssemblies(UIApplication application)
        {
            try
            {
                SetBusy();
                LoadAssemblies(application);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Copies each selected assembly through CopyAssembly inside one transaction group, then
        /// switches to a 3D view and selects and shows the copied elements.
        /// </summary>
        private void LoadAssemblies(UIApplication application, ProgressBarHandler pdv = null)
        {
            var toDocument = application.ActiveUIDocument.Document;
            //Reset Document each time to handle in-session modifications
            ResetDocument(application);

            LOG.Debug("CopyAssemblies started on " + ViewModel.Filename);

            var assemblies = _fromDocument.GetAssemblyInstances();

            if (!assemblies.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            var items = ViewModel.Assemblies.SelectedListItems.Cast<ItemViewModel>().ToList();
            pdv?.ProgressMainProcess(items.Count(), $"Loading {items.Count()} Assemblies...");

            var elemIds = new List<ElementId>();
            // Wraps all the per-assembly copies so they are assimilated into a single undo step.
            using var transactionGroup = new TransactionGroup(toDocument, "PRIRAVIO Load Mulitple Assemblies");
            transactionGroup.Start();

            foreach (var item in items)
            {
                if (pdv != null && pdv.IsCanceled)
                {
                    break;
                }

                // A null return is skipped; otherwise every copied id is gathered for the
                // selection step below.
                var ids = CopyAssembly(application, item, pdv);
                if (ids != null)
                {
                    elemIds.AddRange(ids);
                }
            }

            // Assimilate runs before any view change, so the copies stay in the document even if
            // the view steps below fail.
            transactionGroup.Assimilate();

            try
            {
                // If a 3D view is found and is not already active, it is made active. The copied
                // elements are then selected and shown; any exception here is ignored.
                if (elemIds.Any())
                {
                    var threeDView = application.ActiveUIDocument.Document.Get3DView(null);
                    if (threeDView != null &&
                        application.ActiveUIDocument.ActiveView.Id != threeDView.Id)
                    {
                        application.ActiveUIDocument.ActiveView = threeDView;
                    }

                    application.ActiveUIDocument.Selection.SetElementIds(elemIds);
                    application.ActiveUIDocument.ShowElements(elemIds);
                }
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Finds the source assembly instance whose AssemblyTypeName equals the item title and
        /// copies it with DuplicateViewUtils.CopyAssembly. It returns the ids of the copies, or an
        /// empty sequence when no instance matches or nothing was copied.
        /// </summary>
        private IEnumerable<ElementId> CopyAssembly(UIApplication application, ItemViewModel itemViewModel, ProgressBarHandler pdv = null)
        {
            var results = new Dictionary<ElementId, ElementId>();

            var toDocument = application.ActiveUIDocument.Document;

            // Matching is by name, not id, so of several instances with the same type name only
            // the one returned by GetAssemblyInstance is copied.
            var assembly = _fromDocument.GetAssemblyInstance(s => itemViewModel.ItemTitle == s.AssemblyTypeName);
            if (assembly != null)
            {
                results = DuplicateViewUtils.CopyAssembly(_fromDocument, assembly, toDocument, true);
                if (results.Any())
                {
                    var grp = toDocument.GetElement(results.First().Value);
                    // Status and counters change only when the first copied element is an
                    // AssemblyInstance; otherwise the copied ids are still returned.
                    if (grp is AssemblyInstance)
                    {
                        Track("Assemblies", "Load", itemViewModel.ItemTitle);

                        // The list item is found by the assembly's type id, while the mapping
                        // below records the source instance id against the copied instance id.
                        var fi = ViewModel.Assemblies.ListItems.FirstOrDefault(x => x.Id == assembly.GetTypeId());
                        if (fi != null)
                        {
                            //Set to existing in project
                            fi.CurrentCopiedId = grp.Id;
                            fi.ItemStatus = ItemStatus.Exists;
                            pdv?.ProgressSubProcess(fi.ItemTitle);
                            _successfulItemCount++;
                            ViewModel.TryAddNewItemMapping(assembly.Id, grp.Id);
                        }
                        else
                        {
                            _failedItemCount++;
                        }
                    }
                }
            }

            return results.Select(x => x.Value);
        }
        /// <summary>
        /// To load/copy a group to project, need to handle FailuresProcessing event to avoid dialogs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_FailuresProcessing(object? sender, FailuresProcessingEventArgs e)
        {
            // Deletes all warnings and sets failure handling to clear after a rollback and not to
            // force modal handling, so warnings raised by a copy do not open dialogs.
            FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
            failuresAccessor.DeleteAllWarnings();

            var failureHandlingOptions = failuresAccessor.GetFailureHandlingOptions();
            failureHandlingOptions.SetClearAfterRollback(true);
            failureHandlingOptions.SetForcedModalHandling(false);

            failuresAccessor.SetFailureHandlingOptions(failureHandlingOptions);
        }

        public void HideFamilyFailuresProcessing(object sender, FailuresProcessingEventArgs args)
        {
            // Resolves every failure message passed to the handler. If at least one was resolved
            // and processing would otherwise continue, it asks Revit to proceed with the commit.
            FailuresAccessor failuresAccessor = args.GetFailuresAccessor();

            // Get a list of all FailureMessages
            IList<FailureMessageAccessor> failures = failuresAccessor.GetFailureMessages();
            
            var failureMessagesCount = 0;
            foreach (FailureMessageAccessor f in failures)
            {
                // dismiss the FailureMessages
                failuresAccessor.ResolveFailure(f);
                failureMessagesCount++;
            }

            // When there are no failure messages, the processing result is left unchanged.
            if (failureMessagesCount > 0)
            {
                // Need to commit the changes to resolve the
                // FailureMessages and get rid of the UI
                if (args.GetProcessingResult() == FailureProcessingResult.Continue)
                {
                    args.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                }
            }
        }

        private bool CanCopyAssemblies()
        {
            return true;
        }

        #endregion

        #region Methods - Event Handlers - Configuration

        /// <summary>
        /// Saves a new icon size to user settings. IsLargeIconSize changes only when the size
        /// crosses 304 in either direction: from 200 to 320 sets it to true, from 320 to 310 leaves
        /// it true, and from 310 to 250 sets it to false.
        /// </summary>
        private void OnIconSizeChange(UIApplication application, ItemListViewModel viewModel)
        {
            try
            {
                var cur = Properties.Settings.Default.IconSize;
                // An unchanged size skips both the flag update and the settings save.
                if (viewModel.IconSize != cur)
                {
                    //Round up or down when the user lets go
                    if (viewModel.IconSize >= 304 && cur < 304)
                    {
                        viewModel.IsLargeIconSize = true;
                    }
                    else if (viewModel.IconSize < 304 && cur >= 304)
                    {
                        viewModel.IsLargeIconSize = false;
                    }

                    // The new size is stored and saved even when no threshold was crossed; any
                    // error is logged.
                    Properties.Settings.Default.IconSize = viewModel.IconSize;
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private bool CanIconSizeChange()
        {
            return true;
        }

        #endregion
    }
}
