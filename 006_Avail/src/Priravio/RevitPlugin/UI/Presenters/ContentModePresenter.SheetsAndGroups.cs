/*
 * Copies sheets, groups and assemblies that the user selected from a source document
 * (_fromDocument) into the active Revit document, then marks the matching list items as existing,
 * records their copied ids and counts successes and failures. Each load first calls ResetDocument
 * and only then reads _fromDocument, so element lookups run against the current source. Sheets are
 * duplicated through DuplicateViewUtils. Groups and assemblies are copied inside a
 * TransactionGroup that is assimilated into a single undo step. An optional ProgressBarHandler
 * receives step counts and item names and is polled for cancellation, and the file also holds
 * failure-processing handlers and an icon-size setting handler.
 */
using Avail.Plugin.Infrastructure.Resources;
using Avail.RevitPlugin.UI.Constants;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Properties;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using LogManager = Common.Logging.LogManager;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Loads selected sheets only for project and project template files, by one of three
        /// paths: placeholder batches, project files (with a per-sheet duplicate prompt) and
        /// templates (one sheet at a time, new sheets only). List items are matched to source
        /// sheets by element Id.
        /// </summary>
        private void LoadSheets(UIApplication application, ProgressBarHandler pdv = null)
        {
            LOG.Debug(ViewModel.Filename + "");

            // Any other file type returns before the document is reset, and the progress handler
            // is left untouched.
            if (ViewModel.FileType != RevitFileType.Project &&
                ViewModel.FileType != RevitFileType.ProjectTemplate)
            {
                return;
            }

            //Reset the Document if the already loaded document is out-of-date
            ResetDocument(application);

            var document = application.ActiveUIDocument.Document;

            var sheets = _fromDocument.GetSheets();

            var previewingSheets = new List<ViewSheet>();

            // Cancellation is checked only once, before any duplication, and is thrown rather than
            // returned so the caller can tell a cancel from an empty load.
            if (pdv != null && pdv.IsCanceled)
                throw new OperationCanceledException();

            // With exactly one sheet in the list it is used whether or not it is selected; with,
            // say, five sheets and two selected, only those two are used.
            var selectedList = ViewModel.Sheets.Count() != 1
                ? ViewModel.Sheets.SelectedListItems.Cast<ItemViewModel>()
                : ViewModel.Sheets.ListItems;

            // Non-editable items are skipped, and items whose Id has no sheet in the source are
            // dropped silently.
            foreach (var listItem in selectedList.Where(x => x.ItemStatus != ItemStatus.NonEditable))
            {
                var sheet = sheets.FirstOrDefault(s => s.Id == listItem.Id);
                if (sheet != null)
                    previewingSheets.Add(sheet);
            }
            
            // With nothing to load, the progress display is reset to zero with a blank sub-step.
            if (!previewingSheets.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            //Map <FROM CURRENT PROJECT, TO ACTIVE PROJECT
            var loadSheetResult = new Dictionary<ElementId, ElementId>();

            // If even one chosen sheet is a placeholder, the whole batch is duplicated in one call
            // with the Duplicate option. loadSheetResult stays empty on this path, so list items
            // are not updated and the active view is not changed.
            if (previewingSheets.Any(s => s.IsPlaceholder))
            {
                var viewSheetDtos = new List<ViewSheetDTO>();
                foreach (var s in previewingSheets)
                {
                    viewSheetDtos.Add(new ViewSheetDTO(s, DuplicateOption.Duplicate));
                }
                var sheetDict = DuplicateViewUtils.DuplicateSheets(_fromDocument,
                    viewSheetDtos, application.ActiveUIDocument.Document);
                // Only sheets whose source Id comes back as a key of the duplication result are
                // tracked as loaded.
                foreach (var s in viewSheetDtos.Where(x =>
                             sheetDict.ContainsKey(x.ViewSheet.Id)))
                {
                    Track("Sheets", "Load", s.ViewSheet.Name, countable: true, label: s.ViewSheet.Name);
                }
            }
            else if (ViewModel.FileType == RevitFileType.Project)
            {
                // This path runs only when at least one item type is selected; otherwise progress
                // is reset and nothing is copied.
                if (ViewModel.GetSelectedItemTypeList().Count > 0)
                {
                    var loadItems = new List<ViewSheetDTO>();
                    foreach (var s in previewingSheets)
                    {
                        // Each sheet goes through the duplicate-sheet prompt, and only sheets for
                        // which it returns true are loaded, using the DTO it produces.
                        if (RevitService.PromptDuplicateSheetWarning(application, s, out var loadSheetItem)){
                            loadItems.Add(loadSheetItem);
                        }
                    }
                    pdv?.ProgressMainProcess(loadItems.Count, $"Loading {loadItems.Count} Sheets...");
                    loadSheetResult = DuplicateViewUtils.DuplicateSheets(_fromDocument, loadItems, application.ActiveUIDocument.Document);
                    // Every item across all lists whose Id is a key of the result is marked Exists
                    // and counted as a success, but only Sheet items are tracked.
                    foreach (var item in ViewModel.GetAllItems().Where(x => loadSheetResult.ContainsKey(x.Id)))
                    {
                        item.ItemStatus = ItemStatus.Exists;
                        pdv?.ProgressSubProcess(item.ItemSubTitle);
                        item.CurrentCopiedId = loadSheetResult[item.Id];
                        if (item.ItemType == ItemType.Sheet)
                        {
                            Track("Sheets", "Load", item.ItemTitle, countable: true);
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
                // Template path: only items still NonExistent are duplicated, one call per sheet.
                // Because loadSheetResult is reassigned on each call, after the loop it holds only
                // the last call's mapping, and that mapping decides which sheet becomes active.
                pdv?.ProgressMainProcess(previewingSheets.Count,
                    $"Loading {previewingSheets.Count} Sheets...");
                foreach (var vs in previewingSheets)
                {
                    var searchedItemViewModel = ViewModel.Sheets.FirstOrDefault(x => x.Id == vs.Id);
                    if (searchedItemViewModel.ItemStatus == ItemStatus.NonExistent)
                    {
                        var dictList = new List<ViewSheetDTO> { new ViewSheetDTO(vs, DuplicateOption.Duplicate) };
                        loadSheetResult = DuplicateViewUtils.DuplicateSheets(_fromDocument,
                            dictList, application.ActiveUIDocument.Document);
                        if (loadSheetResult.ContainsKey(vs.Id))
                        {
                            var key = loadSheetResult[vs.Id];
                            if (searchedItemViewModel != null)
                            {
                                searchedItemViewModel.CurrentCopiedId = key;
                                searchedItemViewModel.ItemStatus = ItemStatus.Exists;
                                pdv?.ProgressSubProcess(searchedItemViewModel.ItemSubTitle);
                                _successfulItemCount++;
                            }
                            else
                            {
                                _failedItemCount++;
                            }
                        }
                        // Tracking happens for every attempted sheet, whether or not the
                        // duplication returned it.
                        Track("Sheets", "Load", vs.Name, countable: true);
                    }
                }
            }

            //Set only one sheet if any sheet is loaded
            if (loadSheetResult.Count > 0)
            {
                SetSheetAsActiveView(application, loadSheetResult);
            }
        }

        /// <summary>
        /// Looks up, in the active document, a sheet whose Id is among the copied ids (the
        /// dictionary values) and asks Revit to switch to it. Errors are logged, not rethrown, so a
        /// failed view switch does not turn a finished load into a failure.
        /// </summary>
        private void SetSheetAsActiveView(UIApplication application, Dictionary<ElementId, ElementId> loadSheetResult)
        {
            try
            {
                var activeSheet = application.ActiveUIDocument.Document.GetSheet(x => loadSheetResult.Values.Contains(x.Id));
                if (activeSheet != null)
                {
                    application.ActiveUIDocument.RequestViewChange(activeSheet);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Unable to set active sheet to new view. ERROR ", e);
            }
        }

        /// <summary>
        /// Sheet loading is never disabled by this check.
        /// </summary>
        private bool CanLoadSheets()
        {
            return true;
        }

        /// <summary>
        /// Runs LoadGroups between SetBusy and SetNotBusy, without a progress handler. The finally
        /// block keeps the view from staying busy, and any exception is logged and swallowed.
        /// </summary>
        private void OnLoadGroups(UIApplication application)
        {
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

        private void LoadGroups(UIApplication application, ProgressBarHandler pdv = null)
        {
            ResetDocument(application);

            var document = application.ActiveUIDocument.Document;

            LOG.Debug("CopyGroups started on File: " + ViewModel.Filename);

            // The selection is materialised before the source is queried, so the count reported to
            // progress matches the list that is iterated.
            var loadItems = ViewModel.Groups.SelectedListItems.Cast<ItemViewModel>().ToList();
            var groups = _fromDocument.GetGroups();
            // If the source has no groups, the method returns even when items are selected.
            if (!groups.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }
            pdv?.ProgressMainProcess(loadItems.Count, $"Loading {loadItems.Count} Groups...");
            // Each group is copied in its own Transaction nested in this group; Assimilate at the
            // end merges every committed copy into one undo entry.
            using (var transactionGroup = new TransactionGroup(document, "PRIRAVIO Copy Groups Transaction"))
            {
                transactionGroup.Start();

                foreach (var item in loadItems)
                {
                    // Cancelling stops further copies, but groups already committed stay and are
                    // still assimilated.
                    if (pdv != null && pdv.IsCanceled)
                        break;
                    // Selected items with no matching source group are skipped without counting a
                    // failure.
                    var groupType = groups.FirstOrDefault(g => item.Id == g.Id);
                    if (null != groupType)
                    {
                        //Check if Group exists in the Document
                        var gTypeExists = application.ActiveUIDocument.Document.GetGroup(
                            g => g.Id == item.CurrentCopiedId);

                        // The model group type and its attached detail group types are copied in
                        // one CopyElements call, so the attachments arrive together with the
                        // group.
                        var groupTypes = new List<ElementId> { groupType.Id };

                        var attachedGroupTypes = groupType.GetAvailableAttachedDetailGroupTypeIds();
                        if (attachedGroupTypes.Count > 0)
                        {
                            groupTypes.AddRange(attachedGroupTypes);
                        }

                        //Create a Subtransaction
                        using (var subtransaction = new Transaction(document, "PRIRAVIO Copy Groups"))
                        {
                            subtransaction.Start();

                            CopyPasteOptions options = new CopyPasteOptions();
                            // The handler set here decides how type-name clashes are handled
                            // during the copy, instead of leaving that to Revit's default
                            // behaviour.
                            options.SetDuplicateTypeNamesHandler(new HideAndAcceptDuplicateTypeNamesHandler());

                            ICollection<ElementId> newEleIds = new List<ElementId>();
                            // The copy runs only when no group in the active document matches the
                            // item's CurrentCopiedId. Otherwise newEleIds stays empty, so the
                            // transaction is rolled back and an error is logged.
                            if (null == gTypeExists)
                            {
                                try
                                {
                                    // Transform.Identity places the copies at their source
                                    // coordinates.
                                    newEleIds = ElementTransformUtils.CopyElements(
                                        _fromDocument,
                                        groupTypes,
                                        document,
                                        Transform.Identity,
                                        options);
                                }
                                catch (Exception e)
                                {
                                    // A copy exception is logged and swallowed; the empty id list
                                    // then sends this item to the rollback branch.
                                    LOG.Error("Unable to copy group - ERROR ", e);
                                }
                            }

                            if (newEleIds.Count > 0)
                            {
                                // The first id returned by CopyElements is treated as the loaded
                                // group type.
                                var gTypeLoaded = document.GetElement(newEleIds.First());
                                if (null != gTypeLoaded)
                                {
                                    Track("Groups", "Load", gTypeLoaded.Name, countable: true);
                                    var itemToUpdate = ViewModel.Groups.ListItems.FirstOrDefault(x => x.Id == groupType.Id);
                                    if (itemToUpdate != null)
                                    {
                                        itemToUpdate.CurrentCopiedId = gTypeLoaded.Id;
                                        itemToUpdate.ItemStatus = ItemStatus.Exists;
                                        pdv?.ProgressSubProcess(itemToUpdate.ItemTitle);
                                        _successfulItemCount++;
                                        // Records the source-to-copy Id pair for this group.
                                        ViewModel.TryAddNewItemMapping(groupType.Id, gTypeLoaded.Id);                                    }
                                    else
                                    {
                                        _failedItemCount++;
                                    }
                                }
                                // The commit happens whenever ids were returned, even if the first
                                // id resolved to no element and nothing was counted.
                                subtransaction.Commit();
                            }
                            else
                            {
                                LOG.Error(string.Format("CopyGroups failed to copy elements to project. File: {0}, Group:{1}, GroupId: {2}",
                                    _fromDocument.PathName, groupType.Name, groupType.Id));
                                subtransaction.RollBack();
                            }
                        }
                    }
                }
                transactionGroup.Assimilate();
            }
        }

        private bool CanCopyGroups()
        {
            return true;
        }

        /// <summary>
        /// Same busy, log and finally pattern as OnLoadGroups, applied to assemblies.
        /// </summary>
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

        private void LoadAssemblies(UIApplication application, ProgressBarHandler pdv = null)
        {
            var document = application.ActiveUIDocument.Document;

            ResetDocument(application);

            LOG.Debug("CopyAssemblies started on " + ViewModel.Filename);

            var assemblies = _fromDocument.GetAssemblyInstances();

            // If the source has no assembly instances, the method returns before the selection is
            // read.
            if (!assemblies.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            var loadItems = ViewModel.Assemblies.SelectedListItems.Cast<ItemViewModel>().ToList();

            pdv?.ProgressMainProcess(loadItems.Count, $"Loading {loadItems.Count} Assemblies...");

            var pasteIds = new List<ElementId>();

            // Every assembly copy made inside this group is merged by Assimilate into one undo
            // entry.
            using (var transaction = new TransactionGroup(document, "PRIRAVIO Load Mulitple Assemblies"))
            {
                transaction.Start();
                foreach (var itemViewModel in loadItems)
                {
                    // Cancelling stops further assemblies; ids already collected are still
                    // selected afterwards.
                    if (pdv != null && pdv.IsCanceled)
                        break;
                    var ids = CopyAssembly(application, itemViewModel, pdv);
                    if (ids != null)
                    {
                        pasteIds.AddRange(ids);
                    }
                }
                // The group is closed before selecting and showing elements, so those UI calls run
                // after the copies are finished.
                transaction.Assimilate();
                try
                {
                    // When anything was pasted, switches to the view returned by Get3DView(null)
                    // if it is not already active, then selects and zooms to the pasted ids. Any
                    // failure here is ignored.
                    if (pasteIds.Any())
                    {
                        var active3DView = application.ActiveUIDocument.Document.Get3DView(null);
                        if (active3DView != null)
                        {
                            if (application.ActiveUIDocument.ActiveView.Id != active3DView.Id)
                            {
                                application.ActiveUIDocument.ActiveView = active3DView;
                            }
                        }
                        application.ActiveUIDocument.Selection.SetElementIds(pasteIds);
                        application.ActiveUIDocument.ShowElements(pasteIds);

                    }
                }
                catch
                {// ignored 
                }
            }
        }

        /// <summary>
        /// Finds the source assembly by matching its AssemblyTypeName to the item title, not by Id,
        /// and copies it with DuplicateViewUtils. It returns the target-side ids of the copy, or an
        /// empty sequence when no assembly matches or nothing was copied.
        /// </summary>
        private IEnumerable<ElementId> CopyAssembly(UIApplication application, ItemViewModel itemViewModel, ProgressBarHandler pdv = null)
        {

            var elementDict = new Dictionary<ElementId, ElementId>();
            var document = application.ActiveUIDocument.Document;

            var assembly = _fromDocument.GetAssemblyInstance(s => itemViewModel.ItemTitle == s.AssemblyTypeName);
            if (null != assembly)
            {
                elementDict = DuplicateViewUtils.CopyAssembly(_fromDocument, assembly, document);
                if (elementDict.Any())
                {
                    // Success is judged only by whether the first copied element is an
                    // AssemblyInstance; the list item to update is then matched by the source
                    // assembly's Id.
                    var copiedElement = document.GetElement(elementDict.First().Value);
                    if (copiedElement is AssemblyInstance)
                    {
                        Track("Assemblies", "Load", itemViewModel.ItemTitle, countable: true);

                        var itemToUpdate = ViewModel.Assemblies.ListItems.FirstOrDefault(x => x.Id == assembly.Id);
                        if (itemToUpdate != null)
                        {
                            itemToUpdate.CurrentCopiedId = copiedElement.Id;
                            itemToUpdate.ItemStatus = ItemStatus.Exists;
                            pdv?.ProgressSubProcess(itemToUpdate.ItemTitle);
                            _successfulItemCount++;
                            ViewModel.TryAddNewItemMapping(assembly.Id, copiedElement.Id);
                        }
                        else
                        {
                            _failedItemCount++;
                        }
                    }
                }
            }

            // All copied ids are returned even when the first is not an AssemblyInstance, so the
            // caller still selects them.
            return elementDict.Select(x => x.Value);
        }

        void Application_FailuresProcessing(object sender, FailuresProcessingEventArgs e)
        {
            // Get the list of all the failure (warning or error messages)
            FailuresAccessor fa = e.GetFailuresAccessor();

            // Delete all the warnings
            fa.DeleteAllWarnings();

            //dismiss the dialog box with the default button, if the dialog box are raised
            FailureHandlingOptions failOpt = fa.GetFailureHandlingOptions();
            // Only warnings were deleted above; errors remain. Clearing after rollback and turning
            // off forced modal handling keep Revit from showing its failure dialog.
            failOpt.SetClearAfterRollback(true);
            failOpt.SetForcedModalHandling(false);
            fa.SetFailureHandlingOptions(failOpt);
        }
        /// <summary>
        /// Resolves every failure message, warnings and errors alike, with its default resolution.
        /// If at least one was resolved and Revit would otherwise just continue, the result becomes
        /// ProceedWithCommit so Revit retries the commit with those resolutions applied.
        /// </summary>
        public void HideFamilyFailuresProcessing(object sender, FailuresProcessingEventArgs args)
        {
            FailuresAccessor acc = args.GetFailuresAccessor();

            IList<FailureMessageAccessor> collection = acc.GetFailureMessages();

            int count = 0;

            foreach (FailureMessageAccessor t in collection)
            {
                acc.ResolveFailure(t);

                count++;
            }

            if (count > 0 && args.GetProcessingResult() == FailureProcessingResult.Continue)
            {
                args.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
            }
        }

        private bool CanCopyAssemblies()
        {
            return true;
        }

        /// <summary>
        /// Persists a new icon size and flips IsLargeIconSize only when the size crosses 304. For
        /// example, stored 256 and new 320 sets it to true, stored 320 and new 400 leaves it as it
        /// is, and stored 320 and new 200 sets it to false. An unchanged size saves nothing, and
        /// errors are logged.
        /// </summary>
        private void OnIconSizeChange(UIApplication application, ItemListViewModel viewModel)
        {
            try
            {
                var recentValue = Properties.Settings.Default.IconSize;

                if (viewModel.IconSize != recentValue)
                {
                    if (viewModel.IconSize >= 304 && recentValue < 304)
                    {
                        viewModel.IsLargeIconSize = true;
                    }
                    else if (viewModel.IconSize < 304 && recentValue >= 304)
                    {
                        viewModel.IsLargeIconSize = false;
                    }
                    // The setting is saved on every change, not only when the threshold is
                    // crossed, so the next comparison starts from the latest size.
                    Properties.Settings.Default.IconSize = viewModel.IconSize;
                    Properties.Settings.Default.Save();
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private bool CanIconSizeChange()
        {
            return true;
        }
    }
}
