/*
 * Copies selected drafting views, legends and view templates from the source document held in
 * _fromDocument into the active Revit document, then refreshes item statuses in the view model.
 * OnLoadDraftingViews wraps LoadDraftingViews in busy state and logs failures. LoadDraftingViews
 * resets the document and copies templates and legends, then chooses which drafting views to
 * duplicate by comparing names with the target. Copies go through DuplicateViewUtils, and loads
 * are recorded with Track. UpdateViewAndSheetElements walks the selected sheets and views to mark
 * items as existing and to record mappings from source ids to copied ids.
 */
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Copies each selected legend item that is still found in the source document into the
        /// active document. A legend whose name already exists in the target is skipped unless
        /// RevitService.AlertViewMatchesByName returns true for it. With no legend selected, it
        /// resets the progress display to zero and returns without copying.
        /// </summary>
        private void CopySelectedLegendViews(UIApplication application, ProgressBarHandler? pdv = null)
        {
            // explicitly get legends from ViewModel.SelectedItems and check them exist in _fromDocument
            var currentDocument = application.ActiveUIDocument.Document;
            // Legends are fetched from both documents once and reused in the loop: ids are looked
            // up in the source and names are compared against the target.
            var templateLegends = _fromDocument.GetLegends();
            var legendsOnTargetProject = application.ActiveUIDocument.Document.GetLegends();
            // This is a deferred query, so Any, Count and the foreach each enumerate
            // SelectedListItems again.
            var selectedLegendItems = ViewModel.Views.SelectedListItems.Cast<ItemViewModel>()
                .Where(x => x.ItemType == ItemType.Legend);

            if (!selectedLegendItems.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }
            pdv?.ProgressMainProcess(selectedLegendItems.Count(), $"Loading {selectedLegendItems.Count()} Legends...");

            foreach (var legendItem in selectedLegendItems)
            {
                // Selection ids refer to elements of _fromDocument, and an item whose id is not
                // found there is passed over without a message.
                var legendView = templateLegends.FirstOrDefault(x => x.Id == legendItem.Id);
                if (legendView == null)
                {
                    continue;
                }
                var inactiveAlert = legendsOnTargetProject.FirstOrDefault(x => x.Name == legendView.Name);
                // Example: a source legend named Symbols with a target legend of the same name; if
                // the check returns false, the sub progress shows Skipped Symbols and nothing is
                // duplicated. A name that is not in the target goes straight to duplication.
                if (inactiveAlert != null && !RevitService.AlertViewMatchesByName(currentDocument, legendView))
                {
                    pdv?.ProgressSubProcess($"Skipped {inactiveAlert.Name}");
                    continue;
                }

                var duplicatedLegend = DuplicateViewUtils.DuplicateLegend(_fromDocument, legendView, currentDocument, true, false);
                // Tracking and status updates happen only when the duplicate call returns at least
                // one result.
                if (duplicatedLegend.Count > 0)
                {
                    Track("Legends", "Load", legendView.Name, 1, legendView.Name, null);
                    var modelItem = ViewModel.Views.FirstOrDefault(x => x.Id == legendView.Id);
                    if (modelItem != null)
                    {
                        pdv?.ProgressSubProcess(modelItem.ItemTitle ?? "");
                        modelItem.ItemStatus = ItemStatus.Exists;
                        // Each successful copy overwrites _selectedDragItem, so after the loop it
                        // holds the last legend that was copied and found in the views list.
                        _selectedDragItem = modelItem;
                    }
                }
            }
        }

        /// <summary>
        /// The selectedItems argument is not read, because the selection comes from the view model
        /// inside LoadDraftingViews. Busy state is cleared in finally even when loading throws, and
        /// exceptions are logged instead of passed on. No progress handler is passed.
        /// </summary>
        private void OnLoadDraftingViews(UIApplication application, IList selectedItems)
        {
            try
            {
                SetBusy();
                LoadDraftingViews(application);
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
        /// Duplicates drafting views from _fromDocument into the active document, with different
        /// selection and reporting rules for Project and ProjectTemplate files. Other file types
        /// copy nothing. Cancellation is checked once, before any copying, by throwing
        /// OperationCanceledException.
        /// </summary>
        private void LoadDraftingViews(UIApplication application, ProgressBarHandler? pdv = null)
        {
            LOG.Debug($"[4] {ViewModel.Filename}");
            ResetDocument(application);
            var currentDoc = application.ActiveUIDocument.Document;

            if (pdv is { IsCanceled: true })
            {
                throw new OperationCanceledException();
            }

            var draftingViews = _fromDocument.GetDraftingViews();
            var currentDocDraftingViews = currentDoc.GetDraftingViews();
            // Project branch: view templates and legends are copied first, then drafting views are
            // chosen according to the current tab.
            if (ViewModel.FileType == RevitFileType.Project) // Copy Drafting Views
            {
                CopySelectedViewTemplates(application, pdv);
                CopySelectedLegendViews(application, pdv);

                var listItems = new List<ItemViewModel>();
                // On the views-on-sheets tab only the first selected sheet is used, and its
                // selected sub items become the list.
                if (ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                {
                    // explicitly get drafting views that are on the selected sheets
                    var selectedSheets = ViewModel.Sheets.SelectedListItems.Cast<ItemViewModel>();
                    var selectedSheet = selectedSheets.First();
                    var subItems = selectedSheet.SubItemList.SelectedListItems.Cast<ItemViewModel>();
                    foreach (var item in subItems)
                    {
                        listItems.Add(item);
                    }
                }
                else if (ViewModel.Views.Count() == 1 && !ViewModel.IsHarvestContent)
                {
                    // With exactly one entry in the views list and no harvesting, that entry is
                    // taken whether or not it is selected.
                    listItems = ViewModel.Views.ToList();
                }
                else
                {
                    foreach (var item in ViewModel.Views.SelectedListItems.Cast<ItemViewModel>())
                    {
                        listItems.Add(item);
                    }
                }

                // Narrows the source drafting views by element id to those in listItems. Example:
                // source ids 10, 11 and 12 with list items 11 and 12 leave two views.
                draftingViews = draftingViews.Where(element => listItems.Select(o => o.Id).Contains(element.Id)).ToList();

                // Name clashes decide the path. When any source name already exists in the target,
                // clashes are copied only if confirmed, and views with new names in the same batch
                // are copied as well. The else branch copies everything only when nothing clashes.
                var targetMatches = currentDocDraftingViews.Where(x => draftingViews.Any(y => y.Name == x.Name)).ToList();
                var addOrReplaceViews = new List<ViewDrafting>();
                if (targetMatches.Any())
                {
                    foreach (var matchingView in targetMatches)
                    {
                        var matchFromViews = draftingViews.FirstOrDefault(x => x.Name == matchingView.Name);
                        
                        if (RevitService.AlertViewMatchesByName(currentDoc, matchFromViews))
                        {
                            addOrReplaceViews.Add(matchFromViews);
                        }
                    }
                    // Views whose names have no counterpart in the target are appended after the
                    // accepted clashes. Example: source A and B, target has A; A is added only if
                    // the check passes, and B is always added.
                    addOrReplaceViews.AddRange(draftingViews.Where(x => targetMatches.All(y => y.Name != x.Name)));
                }
                else
                {
                    addOrReplaceViews.AddRange(draftingViews);
                }
                // When nothing remains to copy, the progress display is reset and the method
                // returns before duplication, so nothing is tracked.
                if (!addOrReplaceViews.Any())
                {
                    pdv?.ProgressMainProcess(0, "Processing");
                    pdv?.ProgressSubProcess("");
                    return;
                }
                pdv?.ProgressMainProcess(addOrReplaceViews.Count(), $"Loading {addOrReplaceViews.Count()} Drafting Views...");                
                var results = DuplicateViewUtils
                    .DuplicateDraftingViews(_fromDocument, addOrReplaceViews,
                        currentDoc, false);
                // results maps source ids to new ids in the active document. Each view model item
                // found in it records its copied id and is marked as existing.
                if(results.Any())
                {
                    // update the target
                    foreach (var viewItem in ViewModel.Views.Where(x => results.ContainsKey(x.Id)))
                    {
                        var newId = results[viewItem.Id];
                        viewItem.CurrentCopiedId = newId;
                        viewItem.ItemStatus = ItemStatus.Exists;
                        // Only items in the current list count toward _successfulItemCount and the
                        // sub progress message; other views in results are updated without a
                        // message.
                        if (listItems.Contains(viewItem))
                        {
                            pdv?.ProgressSubProcess(viewItem.ItemTitle);
                            _successfulItemCount++;
                        }
                    }
                    // Track
                    foreach (var item in draftingViews)
                    {
                        // Every filtered source view is tracked, including any left out by the
                        // name check, as long as results is not empty.
                        Track("Drafting Views", "Load", item.Name, 1, null, null);
                    }
                }
            }
            else if (ViewModel.FileType == RevitFileType.ProjectTemplate) // Copy Drafting Views and Settings
            {
                // Template branch: templates and legends are copied the same way, but views are
                // matched by title instead of id, and no progress or success counting is done.
                CopySelectedViewTemplates(application, pdv);
                CopySelectedLegendViews(application, pdv);
                var listItems = ViewModel.Views.SelectedListItems as List<ItemViewModel>;
                // just add all matches in ...
                if (listItems.Any())
                {
                    // A views list with a single entry replaces the selection with that entry.
                    if (ViewModel.Views.Count() == 1)
                    {
                        listItems = ViewModel.Views.ToList();
                    }
                    // This filter is lazy, so draftingViews and targetMatches are evaluated again
                    // on each Any, FirstOrDefault and All, and again by the tracking loop below.
                    draftingViews = draftingViews
                        .Where(element => listItems.Select(o => o.ItemTitle).Contains(element.Name));

                    var targetMatches = currentDocDraftingViews.Where(x => draftingViews.Any(y => y.Name == x.Name));

                    var addOrReplaceViews = new List<ViewDrafting>();
                    if (targetMatches.Any())
                    {
                        foreach (var matchingView in targetMatches)
                        {
                            var matchFromViews = draftingViews.FirstOrDefault(x => x.Name == matchingView.Name);
                            if (RevitService.AlertViewMatchesByName(currentDoc, matchFromViews))
                            {
                                addOrReplaceViews.Add(matchFromViews);
                            }
                        }
                        addOrReplaceViews.AddRange(draftingViews.Where(x => targetMatches.All(y => y.Name != x.Name)));
                    }
                    else
                    {
                        addOrReplaceViews.AddRange(draftingViews);
                    }
                    if (!addOrReplaceViews.Any())
                    {
                        return;
                    }
                    // The duplication result is not used here, so view model items keep their
                    // current status and copied ids.
                    DuplicateViewUtils.DuplicateDraftingViews(_fromDocument, addOrReplaceViews, currentDoc, false);
                }

                // Track
                foreach (var item in draftingViews)
                {
                    // When listItems is empty, draftingViews is still the unfiltered source list,
                    // so every source drafting view is tracked. The early return above skips this
                    // loop.
                    Track("Drafting Views", "Load", item.Name, 1, null, null);
                }
            }
        }


        /// <summary>
        /// Refreshes item statuses after a load by finding the selected sheets and drafting views
        /// by name in the source and active documents. An exception is logged and not rethrown, so
        /// items handled before it keep their updates.
        /// </summary>
        private void UpdateViewAndSheetElements()
        {
            try
            {
                if (!_fromDocument.IsValidObject)
                {
                    LOG.Debug("Current Document is not a valid object.");
                    return;
                }
                var selectedViewItems = ViewModel.GetSelectedItemTypeList();
                foreach (var sheetItem in selectedViewItems.Where(x => x.ItemType == ItemType.Sheet))
                {
                    // Sheets are matched on both name and sheet number in the source document.
                    var sheet = _fromDocument.GetSheet(x => x.Name == sheetItem.ItemTitle &&
                                                             x.SheetNumber == sheetItem.ItemNumber);
                    if (sheet != null)
                    {
                        sheetItem.ItemStatus = ItemStatus.Exists;

                        var subItems = sheetItem.SubItemList.ToList();
                        // A sheet whose sub items are already filled in only has those items
                        // marked as existing; its placed views are not read again.
                        if (subItems.Any())
                        {
                            //we have been here before -lets scrunch for updates
                            foreach (var item in subItems)
                            {
                                item.ItemStatus = ItemStatus.Exists;
                            }
                            // skip update for performance
                            continue;
                        }
                        // Otherwise each view placed on the sheet that also appears in the views
                        // list is marked as existing.
                        var viewIds = sheet.GetAllPlacedViews();
                        foreach (var viewId in viewIds)
                        {
                            var viewItem = ViewModel.Views.FirstOrDefault(x => x.Id == viewId);
                            if (viewItem != null)
                            {
                                viewItem.ItemStatus = ItemStatus.Exists;
                            }
                        }
                    }
                }
                foreach (var tempItem in selectedViewItems.Where(x => x.ItemType == ItemType.View))
                {
                    // A drafting view matches on its title plus a viewport box similar to the
                    // stored outline within RevitGlobals.PointAccuracy, so two views with the same
                    // name but different extents are kept apart.
                    var draftingView = _fromDocument.GetDraftingView(x => x.Name == tempItem.ItemTitle &&
                                                                          GeometryUtils.IsSimilarBoundingBox(
                                                                              x.GetViewPortBox(),
                                                                              tempItem.BoundingBoxOutline,
                                                                              RevitGlobals.PointAccuracy));
                    if (draftingView != null)
                    {
                        var viewIds = DuplicateViewUtils.GetViewIdCollection(_fromDocument, new() { draftingView });
                        var subItems = new List<ItemViewModel>();
                        // Only ids with a positive integer value that also appear in the views
                        // list become sub items; non-positive ids such as InvalidElementId (-1)
                        // are dropped.
                        foreach (var eid in viewIds.Where(x => x.IntegerValue > 0))
                        {
                            var element = ViewModel.Views.FirstOrDefault(x => x.Id == eid);
                            if (element != null)
                            {
                                subItems.Add(element);
                            }
                        }

                        var currentDoc = RevitApp.UIApplication.ActiveUIDocument.Document;

                        // The same title and box test is repeated against the active document to
                        // find the copy of the view.
                        var draftingView2 = currentDoc.GetDraftingView(x => x.Name == tempItem.ItemTitle &&
                                                                            GeometryUtils.IsSimilarBoundingBox(
                                                                                x.GetViewPortBox(),
                                                                                tempItem.BoundingBoxOutline,
                                                                                RevitGlobals.PointAccuracy));
                        try
                        {
                            var mainItem = ViewModel.Views.FirstOrDefault(x => x.Id == draftingView.Id);
                            // The status, copied id and mapping are set only when both the source
                            // item and its copy are found.
                            if (mainItem != null && draftingView2 != null)
                            {
                                mainItem.ItemStatus = ItemStatus.Exists;
                                mainItem.CurrentCopiedId = draftingView2.Id;
                                _selectedDragItem = mainItem;
                                ViewModel.TryAddNewItemMapping(mainItem.Id, draftingView2.Id);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors here are logged locally, so the sub items below are still
                            // processed.
                            LOG.Error("Failed to update view status - ERROR ", ex);
                        }
                        foreach (var item in subItems)
                        {
                            var draftingView3 = currentDoc.GetDraftingView(x => x.Name == item.ItemTitle &&
                                                                                GeometryUtils.IsSimilarBoundingBox(
                                                                                    x.GetViewPortBox(),
                                                                                    item.BoundingBoxOutline,
                                                                                    RevitGlobals.PointAccuracy));
                            // Sub items found in the active document get their copied id and
                            // mapping; those not found keep their previous status.
                            if (draftingView3 != null)
                            {
                                item.CurrentCopiedId = draftingView3.Id;
                                item.ItemStatus = ItemStatus.Exists;
                                ViewModel.TryAddNewItemMapping(item.Id, draftingView3.Id);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        private bool CanPlaceFile()
        {
            return true;
        }
    }
}
