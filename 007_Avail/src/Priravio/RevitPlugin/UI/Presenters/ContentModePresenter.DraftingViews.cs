/*
 * Copies the legends and drafting views picked in the view model from the source document held in
 * _fromDocument into the active Revit document, then brings item statuses up to date.
 * LoadDraftingViews is the main path. It calls ResetDocument, copies the selected view templates
 * and legends first, and narrows the source drafting views to the selection. Names that clash with
 * the destination go through RevitService.AlertViewMatchesByName; the rest are duplicated and
 * their items marked as existing. OnLoadDraftingViews wraps that call in busy state with logging.
 * UpdateViewAndSheetElements re-syncs statuses and id mappings afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.Services;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region Methods

        /// <summary>
        /// Each selected legend is found in the source by Id and checked for a clash in the
        /// destination by Name. A clash goes ahead only if AlertViewMatchesByName returns true.
        /// After a successful copy the item is marked Exists, and _selectedDragItem ends up on the
        /// last legend copied.
        /// </summary>
        private void CopySelectedLegendViews(UIApplication application, ProgressBarHandler pdv = null)
        {
            Document doc = application.ActiveUIDocument.Document;

            // Collect legends from source and destination
            IEnumerable<View> sourceLegends = _fromDocument.GetLegends();
            // The destination list is read once, before the loop, so legends copied during this
            // loop are not seen when later names are checked.
            IEnumerable<View> destLegends = application.ActiveUIDocument.Document.GetLegends();

            // Get selected legend items
            IEnumerable<ItemViewModel> selectedLegends = ViewModel.Views.SelectedListItems
                .Cast<ItemViewModel>()
                .Where(x => x.ItemType == ItemType.Legend);

            // With no legend selected, the progress bar is reset to zero and nothing is copied.
            if (!selectedLegends.Any())
            {
                pdv?.ProgressMainProcess(0, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            // The total counts every selected legend, including ones later skipped. Each Count()
            // runs the deferred query over SelectedListItems again.
            pdv?.ProgressMainProcess(selectedLegends.Count(), $"Loading {selectedLegends.Count()} Legends...");

            foreach (var legendItem in selectedLegends)
            {
                // Selected items with no source view of the same Id are skipped without any
                // progress message.
                View legendView = sourceLegends.FirstOrDefault(x => x.Id == legendItem.Id);
                if (legendView == null)
                {
                    continue;
                }

                View existingLegend = destLegends.FirstOrDefault(x => x.Name == legendView.Name);

                // A false answer keeps the existing destination legend and reports it as skipped.
                if (existingLegend != null && !RevitService.AlertViewMatchesByName(doc, legendView, false))
                {
                    // Skip legend user disabled
                    pdv?.ProgressSubProcess("Skipped " + existingLegend.Name);
                    continue;
                }

                var result = DuplicateViewUtils.DuplicateLegend(_fromDocument, legendView, doc, true);

                // Success is judged only by DuplicateLegend returning at least one entry; an empty
                // result leaves the item's status unchanged.
                if (result.Count > 0)
                {
                    Track("Legends", "Load", legendView.Name, 1, legendView.Name);

                    // The view model item is found by the source legend's Id, not by any Id in the
                    // destination.
                    var item = ViewModel.Views.FirstOrDefault(x => x.Id == legendView.Id);
                    if (item != null)
                    {
                        pdv?.ProgressSubProcess(item.ItemTitle ?? "");
                        item.ItemStatus = ItemStatus.Exists;
                        _selectedDragItem = item;
                    }
                }
            }
        }

        /// <summary>
        /// Any exception from loading is logged and not rethrown. The finally block calls
        /// SetNotBusy on both success and failure.
        /// </summary>
        private void OnLoadDraftingViews(UIApplication application, IList selectedItems)
        {
            try
            {
                SetBusy();
                LoadDraftingViews(application);
            }
            catch (Exception err)
            {
                LOG.Error(err);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Only the Project and ProjectTemplate file types do any work here; for any other type the
        /// method ends after reading the two drafting view lists.
        /// </summary>
        private void LoadDraftingViews(UIApplication application, ProgressBarHandler pdv = null)
        {
            LOG.Debug("[4] " + ViewModel.Filename);

            ResetDocument(application);
            var doc = application.ActiveUIDocument.Document;

            // Cancellation is checked once, before any copying; the copy steps that follow do not
            // check it again.
            if (pdv != null && pdv.IsCanceled) throw new OperationCanceledException();

            var draftingViews = _fromDocument.GetDraftingViews();
            var viewsInActiveDoc = doc.GetDraftingViews();

            if(ViewModel.FileType == RevitFileType.Project)
            {
                // Templates and legends are copied before drafting views, each with its own
                // progress totals on the same handler.
                CopySelectedViewTemplates(application, pdv);
                CopySelectedLegendViews(application, pdv);

                //Get only selected items
                List<ItemViewModel> listItems = new List<ItemViewModel>();
                // On the ViewsOnSheets tab, the list is the selected sub-items of the first
                // selected sheet only.
                if(ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                {
                    foreach (var item in ViewModel.Sheets.SelectedListItems.Cast<ItemViewModel>().First().SubItemList.SelectedListItems.Cast<ItemViewModel>())
                    {
                        listItems.Add(item);
                    }
                }
                else if (ViewModel.Views.Count() == 1 && !ViewModel.IsHarvestContent)
                {
                    listItems = ViewModel.Views.ToList();
                }
                else
                {
                    foreach (var item in ViewModel.Views.SelectedListItems.Cast<ItemViewModel>())
                    {
                        listItems.Add(item);
                    }
                }

                // Source views are kept by Id. For example, items with Ids 5 and 9 keep only
                // source views 5 and 9.
                draftingViews = draftingViews.Where(element => listItems.Select(o => o.Id).Contains(element.Id)).ToList();

                // These are destination views whose names match a kept source view; the match is
                // by name only.
                var viewsToKeep = viewsInActiveDoc.Where(x => draftingViews.Any(y => y.Name == x.Name)).ToList();

                //Consumer has imported views before, need alert
                List<ViewDrafting> allViewsToCopy = new List<ViewDrafting>();
                // Example: A, B and C are selected and the destination already has B. The alert
                // runs for B; a true answer gives [B, A, C], a false one gives [A, C].
                if (viewsToKeep.Any())
                {
                    foreach (var matchingView in viewsToKeep)
                    {
                        var template = draftingViews.FirstOrDefault(x => x.Name == matchingView.Name);
                        bool result = RevitService.AlertViewMatchesByName(doc, template, false);
                        if (result)
                        {
                            allViewsToCopy.Add(template);
                        }
                    }
                    allViewsToCopy.AddRange(draftingViews.Where(y => !viewsToKeep.Any(x => x.Name == y.Name)));
                }
                else
                {
                    allViewsToCopy.AddRange(draftingViews);
                }
                
                // When every clash is declined, the progress bar is reset and nothing is copied or
                // tracked.
                if (!allViewsToCopy.Any())
                {
                    pdv?.ProgressMainProcess(0, "Processing");
                    pdv?.ProgressSubProcess("");
                    return;
                }

                pdv?.ProgressMainProcess(allViewsToCopy.Count(), $"Loading {allViewsToCopy.Count()} Drafting Views...");

                // copiedIds maps source Ids to new Ids. Items missing from the map keep their
                // status; each one found sets CurrentCopiedId and adds to _successfulItemCount.
                var copiedIds = DuplicateViewUtils.DuplicateDraftingViews(_fromDocument, allViewsToCopy, doc);
                if (copiedIds.Any())
                {
                    foreach (var item in listItems)
                    {
                        if (copiedIds.ContainsKey(item.Id))
                        {
                            var id = copiedIds[item.Id];
                            item.CurrentCopiedId = id;
                            item.ItemStatus = ItemStatus.Exists;
                            pdv?.ProgressSubProcess(item.ItemTitle);
                            ++_successfulItemCount;
                        }
                    }

                    //Track Each View copy
                    foreach (var view in draftingViews)
                    {
                        Track("Drafting Views", "Load", view.Name, value: 1);
                    }
                }
            }
            else if (ViewModel.FileType == RevitFileType.ProjectTemplate)
            {
                CopySelectedViewTemplates(application, pdv);
                CopySelectedLegendViews(application, pdv);

                // Copy selected drafting views
                List<ItemViewModel> listItems = ViewModel.Views.SelectedListItems as List<ItemViewModel>;
                if (listItems.Any())
                {
                    // As in the project branch, a single-view list is used whole in place of the
                    // selection.
                    if (ViewModel.Views.Count() == 1)
                    {
                        listItems = ViewModel.Views.ToList();
                    }                       

                    // Example: a selected title "Detail 1" keeps every source drafting view named
                    // "Detail 1".
                    draftingViews = draftingViews.Where(element => listItems.Select(o => o.ItemTitle).Contains(element.Name)).ToList();

                    var viewsToKeep = viewsInActiveDoc.Where(x => draftingViews.Any(y => y.Name == x.Name)).ToList();

                    //Consumer has imported views before, need alert
                    List<ViewDrafting> allViewsToCopy = new List<ViewDrafting>();
                    if (viewsToKeep.Any())
                    {
                        foreach (var matchingView in viewsToKeep)
                        {
                            var template = draftingViews.FirstOrDefault(x => x.Name == matchingView.Name);
                            bool result = RevitService.AlertViewMatchesByName(doc, template, false);
                            if (result)
                            {
                                allViewsToCopy.Add(template);
                            }
                        }
                        allViewsToCopy.AddRange(draftingViews.Where(y => !viewsToKeep.Any(x => x.Name == y.Name)));
                    }
                    else
                    {
                        allViewsToCopy.AddRange(draftingViews);
                    }

                    // Returning here also skips the tracking below.
                    if (!allViewsToCopy.Any())
                    {
                        return;
                    }

                    DuplicateViewUtils.DuplicateDraftingViews(_fromDocument, allViewsToCopy, doc);
                }
                  
                //Track Each View copy
                foreach (var view in draftingViews)
                {
                    Track("Drafting Views", "Load", view.Name, value: 1);
                }
            }
        }

        /// <summary>
        /// Marks items whose elements can be found as Exists and maps source ids to new ids. Errors
        /// are logged and not rethrown.
        /// </summary>
        private void UpdateViewAndSheetElements()
        {
            try
            {
                // Revit reports IsValidObject as false once the document object can no longer be
                // used, so no lookups are attempted.
                if (!_fromDocument.IsValidObject)
                {
                    LOG.Debug("Current Document is not a valid object.");
                    return;
                }

                List<ItemViewModel> listItems = ViewModel.GetSelectedItemTypeList();

                foreach (var sheetItem in listItems.Where(x => x.IsSheetItem()))
                {
                    // The sheet is searched in the source document by both number and name.
                    ViewSheet sheet = _fromDocument.GetSheet(x => x.SheetNumber == sheetItem.ItemNumber && x.Name == sheetItem.ItemTitle);
                    if (sheet != null)
                    {
                        sheetItem.ItemStatus = ItemStatus.Exists;

                        List<ItemViewModel> subViews = sheetItem.SubItemList.ToList();
                        
                        // When the sheet item has sub-items, all of them are marked. Otherwise the
                        // sheet's placed views are matched by Id against the Views list.
                        if (subViews.Any())
                        {
                            foreach (var viewItem in subViews)
                            {
                                viewItem.ItemStatus = ItemStatus.Exists;
                            }
                        }
                        else // set known subviews
                        {
                            foreach (var viewId in sheet.GetAllPlacedViews())
                            {
                                ItemViewModel item = ViewModel.Views.FirstOrDefault(x => x.Id == viewId);
                                if (item != null)
                                {
                                    item.ItemStatus = ItemStatus.Exists;
                                }
                            }
                        }
                    }
                }

                foreach (var tempItem in listItems.Where(x => x.IsTemplateItem()))
                {
                    View draftingView = _fromDocument.GetDraftingView(x => x.Name == tempItem.ItemTitle);
                    if (draftingView != null)
                    {
                        // The collection includes the drafting view's own Id, which is filtered
                        // out so that only related views present in the Views list are gathered.
                        var viewIdCollection = DuplicateViewUtils.GetViewIdCollection(_fromDocument, new List<View>() { draftingView });
                        List<ItemViewModel> viewItems = new List<ItemViewModel>();
                        foreach (var eid in viewIdCollection.Where(x => x != draftingView.Id))
                        {
                            ItemViewModel viewItem = ViewModel.Views.FirstOrDefault(x => x.Id == eid);
                            if (viewItem != null)
                            {
                                viewItems.Add(viewItem);
                                
                            }
                        }

                        Document doc = RevitApp.UIApplication.ActiveUIDocument.Document;
                        // The copy in the active document is found by the source view's name.
                        var view = doc.GetDraftingView(x => x.Name == draftingView.Name);

                        // This inner try lets a failure while updating the main item still leave
                        // the related views below to be processed.
                        try
                        {
                            ItemViewModel item = ViewModel.Views.FirstOrDefault(x => x.Id == draftingView.Id);
                            if (item != null && view != null)
                            {
                                item.ItemStatus = ItemStatus.Exists;
                                item.CurrentCopiedId = view.Id;
                                _selectedDragItem = item;

                                //Replace Item Id
                                ViewModel.TryAddNewItemMapping(item.Id, view.Id);
                            }
                        }
                        catch (Exception ex)
                        {
                            LOG.Error("Failed to update view status - ERROR " , ex);
                        }

                        //Add Views items to collecion
                        foreach (var item in viewItems)
                        {
                            // Related views are matched in the active document by item title;
                            // views that are not found keep their current status and mapping.
                            View newView = doc.GetDraftingView(x => x.Name == item.ItemTitle);
                            if (newView != null)
                            {
                                item.CurrentCopiedId = newView.Id;
                                item.ItemStatus = ItemStatus.Exists;
                                ViewModel.TryAddNewItemMapping(item.Id, newView.Id);
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                LOG.Error(err);
            }
        }

        /// <summary>
        /// Always returns true, whatever the state.
        /// </summary>
        private bool CanPlaceFile()
        {
            return true;
        }

        #endregion
    }
}
