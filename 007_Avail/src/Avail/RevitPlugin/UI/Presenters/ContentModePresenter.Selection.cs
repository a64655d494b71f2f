/*
 * Handles selection in a content browser panel and turns a "load selected" request into copy or
 * placement work for the active tab. OnSelectionOption applies a bulk option (all, loaded, not
 * loaded, none) to the current list. OnSelectionChanged records the grid's selection and works out
 * the option it now matches. Both pick the list the same way: the detail item whose TabContentType
 * matches the selected tab, or Sheets on the ViewsOnSheets tab, and its SubItemList when
 * IsViewingTypes is set. They share the _isChangingOption flag so that changes made in bulk are
 * not read back as user picks. OnLoadSelected and OnPlaceFamilyType wrap the loaders in
 * SetBusy/SetNotBusy, while PlaceFamilyType and CopySelectedViewTemplates copy content from
 * _fromDocument into the active document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Avail;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Microsoft.Win32;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Applies a bulk selection option to the active tab's list by setting IsSelected on items
        /// and replacing SelectedListItems; "Loaded" means ItemStatus.Exists.
        /// </summary>
        private void OnSelectionOption(SelectionOption option)
        {
            try
            {
                // Set before any item changes so that selection-change callbacks raised by the
                // grid are ignored; the finally block clears it even after an early return or
                // exception.
                _isChangingOption = true;

                var detailItem = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == ViewModel.SelectedTab);

                // On the ViewsOnSheets tab the Sheets item is used, even if a detail item matching
                // that tab exists.
                if (ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                    detailItem = ViewModel.Sheets;

                if (detailItem is null)
                    return;

                // When types are being viewed, every operation targets the nested SubItemList
                // instead of the detail item itself.
                if (detailItem.IsViewingTypes)
                {
                    switch (option)
                    {
                        case SelectionOption.All:
                            detailItem.SubItemList.SelectAll();
                            break;
                        case SelectionOption.Loaded:
                        {
                            // With no existing items there is nothing to select, so the option on
                            // the detail item is reset to None and the current selection is left
                            // untouched.
                            if (!detailItem.SubItemList.Any(x => x.ItemStatus == ItemStatus.Exists))
                            {
                                detailItem.SelectionOption = SelectionOption.None;
                            }
                            else
                            {
                                // Clears first so that earlier picks do not stay selected. Only
                                // items that both exist and are IsVisibleResult are then selected.
                                // Example: 5 items, 3 existing, 1 of those filtered out, gives 2
                                // selected.
                                detailItem.SubItemList.UnselectAll();

                                var listToSelect = detailItem.SubItemList
                                    .Where(x => x.ItemStatus == ItemStatus.Exists && x.IsVisibleResult);

                                foreach (var item in listToSelect)
                                {
                                    item.IsSelected = true;
                                }

                                // listToSelect is a deferred query, so ToList takes a snapshot of
                                // it after the flags have been set.
                                detailItem.SubItemList.SelectedListItems = listToSelect.ToList();
                            }

                            break;
                        }
                        case SelectionOption.NotLoaded:
                        {
                            // All is also true for an empty list, so an empty list resets to None
                            // as well as a list where everything exists.
                            if (detailItem.SubItemList.All(x => x.ItemStatus == ItemStatus.Exists))
                            {
                                detailItem.SelectionOption = SelectionOption.None;
                            }
                            else
                            {
                                detailItem.SubItemList.UnselectAll();

                                var listToSelect = detailItem.SubItemList
                                    .Where(x => x.ItemStatus != ItemStatus.Exists && x.IsVisibleResult);

                                foreach (var item in listToSelect)
                                {
                                    item.IsSelected = true;
                                }

                                detailItem.SubItemList.SelectedListItems = listToSelect.ToList();
                            }

                            break;
                        }
                        // UserSelected keeps whatever the user picked by hand.
                        case SelectionOption.UserSelected:
                            break;
                        // Any other value, None included, clears the selection.
                        default:
                            detailItem.SubItemList.UnselectAll();
                            detailItem.SubItemList.SelectionOption = SelectionOption.None;
                            break;
                    }
                }
                else
                {
                    // Same rules as above, applied to the detail item's own list when types are
                    // not being viewed.
                    switch (option)
                    {
                        case SelectionOption.All:
                            detailItem.SelectAll();
                            break;
                        case SelectionOption.Loaded:
                        {
                            if (!detailItem.Any(x => x.ItemStatus == ItemStatus.Exists))
                            {
                                detailItem.SelectionOption = SelectionOption.None;
                            }
                            else
                            {
                                detailItem.UnselectAll();

                                var listToSelect = detailItem
                                    .Where(x => x.ItemStatus == ItemStatus.Exists && x.IsVisibleResult);

                                foreach (var item in listToSelect)
                                {
                                    item.IsSelected = true;
                                }

                                detailItem.SelectedListItems = listToSelect.ToList();
                            }

                            break;
                        }
                        case SelectionOption.NotLoaded:
                        {
                            if (detailItem.All(x => x.ItemStatus == ItemStatus.Exists))
                            {
                                detailItem.SelectionOption = SelectionOption.None;
                            }
                            else
                            {
                                detailItem.UnselectAll();

                                var listToSelect = detailItem
                                    .Where(x => x.ItemStatus != ItemStatus.Exists && x.IsVisibleResult);

                                foreach (var item in listToSelect)
                                {
                                    item.IsSelected = true;
                                }

                                detailItem.SelectedListItems = listToSelect.ToList();
                            }

                            break;
                        }
                        case SelectionOption.UserSelected:
                            break;
                        default:
                            detailItem.UnselectAll();
                            detailItem.SelectionOption = SelectionOption.None;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown; the flag is still reset in finally.
                LOG.Error(e);
            }
            finally
            {
                _isChangingOption = false;
            }
        }

        private bool CanSelectionOption()
        {
            return true;
        }

        /// <summary>
        /// Stores the grid's selected items on the active list and derives its SelectionOption from
        /// the counts. Example: 3 of 10 selected gives UserSelected, 0 selected gives None, and 10
        /// of 10 leaves the option unchanged.
        /// </summary>
        private void OnSelectionChanged(IList selectedItems)
        {
            try
            {
                // Skips callbacks caused by OnSelectionOption itself, so a bulk option such as
                // Loaded is not overwritten with UserSelected.
                if (_isChangingOption)
                    return;

                var detailItem = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == ViewModel.SelectedTab);

                if (ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                    detailItem = ViewModel.Sheets;

                if (detailItem is null)
                    return;

                if (detailItem.IsViewingTypes)
                {
                    // SelectedListItems receives the same IList reference the grid passed in.
                    detailItem.SubItemList.SelectedListItems = selectedItems;

                    // A partial, non-empty selection counts as a user selection.
                    if (detailItem.SubItemList.ListItems.Count != selectedItems.Count &&
                        detailItem.SubItemList.SelectedListItems.Count != 0)
                    {
                        detailItem.SubItemList.SelectionOption = SelectionOption.UserSelected;
                    }
                    else if (ViewModel.IsSelectable && detailItem.SubItemList.ListItems.Count == 1 &&
                             selectedItems.Count == 1)
                    {
                        detailItem.SubItemList.SelectionOption = SelectionOption.UserSelected;
                    }
                    else if (detailItem.SubItemList.SelectedListItems.Count == 0)
                    {
                        detailItem.SubItemList.SelectionOption = SelectionOption.None;
                    }
                }
                else
                {
                    // Same derivation as above for the detail item's own list.
                    detailItem.SelectedListItems = selectedItems;

                    if (detailItem.ListItems.Count != selectedItems.Count && detailItem.SelectedListItems.Count != 0)
                    {
                        detailItem.SelectionOption = SelectionOption.UserSelected;
                    }
                    else if (ViewModel.IsSelectable && detailItem.ListItems.Count == 1 && selectedItems.Count == 1)
                    {
                        detailItem.SelectionOption = SelectionOption.UserSelected;
                    }
                    else if (detailItem.SelectedListItems.Count == 0)
                    {
                        detailItem.SelectionOption = SelectionOption.None;
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private bool CanSelectionChanged()
        {
            return true;
        }

        private bool CanLoadSelected()
        {
            return true;
        }

        /// <summary>
        /// Dispatches the load to the routine for the selected tab and keeps the panel busy while
        /// it runs.
        /// </summary>
        public void OnLoadSelected(UIApplication application, IList selectedItems)
        {
            LOG.Debug(ViewModel.Filepath);

            try
            {
                SetBusy();

                // && binds tighter than ||, so this reads as (family file and (Types tab or
                // Families viewing types)) or (Families tab viewing types). It is tested first, so
                // placing a type takes precedence over loading a whole family.
                if (ViewModel.FileType == RevitFileType.Family &&
                    (ViewModel.SelectedTab == TabContentType.Types || ViewModel.Families.IsViewingTypes) ||
                    (ViewModel.SelectedTab == TabContentType.Families && ViewModel.Families.IsViewingTypes))
                {
                    PlaceFamilyType(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Families)
                {
                    LoadFamily(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Harvest)
                {
                    // The Harvest tab loads through the same family path as the Families tab.
                    LoadFamily(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Views)
                {
                    LoadDraftingViews(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Sheets || ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                {
                    // When a sheet's contents are being viewed, the selected views are loaded as
                    // drafting views instead of the sheets themselves.
                    if (ViewModel.Sheets.IsViewingTypes)
                        LoadDraftingViews(application);
                    else
                        LoadSheets(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Schedules)
                {
                    LoadSchedules(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Assemblies)
                {
                    LoadAssemblies(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Groups)
                {
                    LoadGroups(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Materials)
                {
                    // The flag passed tells the material loader whether exactly one material was
                    // selected.
                    LoadMaterials(application, selectedItems.Count == 1);
                }
            }
            catch (OperationCanceledException e)
            {
                LOG.Debug(e);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                // Always clears the busy state, whichever branch ran or threw.
                SetNotBusy();
            }
        }

        /// <summary>
        /// Entry point for placing a type directly; it goes through the same busy handling as
        /// OnLoadSelected and logs any failure.
        /// </summary>
        private void OnPlaceFamilyType(UIApplication application)
        {
            try
            {
                LOG.Debug(ViewModel.Filepath);
                SetBusy();

                PlaceFamilyType(application);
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

        private void PlaceFamilyType(UIApplication application)
        {
            // Resets the document state and clears the shared list of added element ids, so later
            // steps only see elements added by this placement.
            ResetDocument(application);
            RevitApp.AddedElementIds.Clear();
            var uiDocument = application.ActiveUIDocument;
            var document = uiDocument.Document;

            if (ViewModel.FileType == RevitFileType.Family)
            {
                if (ViewModel.SelectedTab == TabContentType.Types)
                {
                    // Orders the selected types by category and then by title.
                    var items = ViewModel.SubItemList.SelectedListItems.Cast<ItemViewModel>()
                        .GroupBy(x => x.Category).OrderBy(g => g.Key).SelectMany(g => g.OrderBy(x => x.ItemTitle));

                    // With nothing selected, every type in the list is used instead.
                    if (!items.Any())
                    {
                        items = ViewModel.SubItemList.ListItems.Cast<ItemViewModel>();
                    }

                    // Computed before insertion, so it reflects whether any chosen type already
                    // existed in the project.
                    var couldntLoadSomeFamilies = items.Any(x => x.ItemStatus == ItemStatus.Exists);
                    // InsertFamilySymbols returns false when nothing could be inserted. It
                    // receives the whole SubItemList, not the ordered items.
                    var couldntLoadAnyFamilies = !FamilyUtils
                        .InsertFamilySymbols(uiDocument.Application, _fromDocument, ViewModel.SubItemList,
                            ViewModel.HasTypeCatalog);
                    // The "already exists" alert is shown only when insertion succeeded and at
                    // least one type was already present.
                    if (!couldntLoadAnyFamilies && couldntLoadSomeFamilies)
                    {
                        var existingView = new FamilyExistsAlertView(ViewModel.Filename);
                        existingView.ShowDialog();
                    }

                    // Finds the loaded family by file name so that its name and id can be used for
                    // tracking.
                    _family = document.GetExistingFamilyInProjectByFilename(ViewModel.Filename);

                    if (_family != null && !couldntLoadAnyFamilies)
                    {
                        // items is deferred, so each Count() re-runs the query. One type is
                        // tracked by its title; three types would be tracked as "Multiple Types"
                        // with a count of 3.
                        if (items.Count() == 1)
                        {
                            Track("Families", "Load", items.First().ItemTitle, 1, _family.Name, null, true, _family.Id.ToString());
                        }
                        else
                        {
                            Track("Families", "Load", "Multiple Types", items.Count(), _family.Name, null, true, _family.Id.ToString());
                        }
                    }
                }
                else if (ViewModel.Families.IsViewingTypes)
                {
                    // A nested family's types are loaded one selected type at a time.
                    foreach (var selectedFamilyType in ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>())
                    {
                        FamilyUtils.LoadSymbolFromNestedFamily(uiDocument, _fromDocument, ViewModel.Families, selectedFamilyType);
                    }
                }
            }
            else if (ViewModel.SelectedTab == TabContentType.Families || ViewModel.SelectedTab == TabContentType.Types)
            {
                // The block below runs only when a family's types are being viewed; on these tabs
                // in any other state nothing is placed here.
                if (ViewModel.Families.IsViewingTypes)
                {
                    // True only if every selected type already exists and has a copied id. It is
                    // also true when no type is selected, because All holds on an empty sequence.
                    var couldntLoadSomeFamilies = ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>()
                        .All(
                            x =>
                                x.ItemStatus == ItemStatus.Exists && x.CurrentCopiedId != null);

                    // Takes the parent id of the first listed type; it is null when the list is
                    // empty.
                    var familyInDoc = ViewModel.Families.SubItemList.ListItems.Cast<ItemViewModel>().Select(x => x.Parent.Id)
                        .FirstOrDefault();

                    if (couldntLoadSomeFamilies && familyInDoc != null)
                    {
                        var existingView = new FamilyExistsAlertView(_fromDocument.GetElement(familyInDoc).Name);
                        existingView.ShowDialog();
                    }

                    // Only the first selected type is passed for placement, or null when none is
                    // selected.
                    FamilyUtils.PlaceFamilySymbol(uiDocument.Application, _fromDocument,
                        ViewModel.Families,
                        ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>().FirstOrDefault());

                    // Each selected type is tracked separately; a failure during lookup or
                    // tracking is swallowed, so it cannot undo or interrupt the placement that
                    // already ran.
                    foreach (var selectedFamilyType in
                        ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>())
                    {
                        try
                        {
                            var family = _fromDocument.GetElement(familyInDoc);
                            Track("Family Types", "Load", family.Name, 1, selectedFamilyType.ItemTitle);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        private bool CanPlaceFamilyType()
        {
            return true;
        }
        /// <summary>
        /// Copies the selected view templates from _fromDocument into the active document, marking
        /// each copied list item as existing and recording its new id. pdv is optional progress
        /// reporting.
        /// </summary>
        private void CopySelectedViewTemplates(UIApplication application, ProgressBarHandler pdv = null)
        {
            var document = application.ActiveUIDocument.Document;
            var templateItems = ViewModel.Views.SelectedListItems.Cast<ItemViewModel>()
                .Where(x => x.ItemType == ItemType.ViewTemplate);
            var copiedElements = new List<ItemViewModel>();

            // With no templates selected, progress still advances by one "Processing" step with
            // empty sub text.
            if (!templateItems.Any())
            {
                pdv?.ProgressMainProcess(1, "Processing");
                pdv?.ProgressSubProcess("");
            }
            else
            {
                // templateItems is deferred, so each Count() re-evaluates the filter over the
                // selected items.
                pdv?.ProgressMainProcess(templateItems.Count(), $"Loading {templateItems.Count()} View Templates...");

                foreach (var viewTemplateItem in templateItems)
                {
                    var viewTemplate = _fromDocument.GetViewTemplate(x => x.Id == viewTemplateItem.Id);

                    if (viewTemplate != null)
                    {
                        // The result maps source element ids to the ids created in the target
                        // document; an empty result means nothing was copied.
                        var ids = DuplicateViewUtils.DuplicateViewTemplate(_fromDocument, viewTemplate, document, false);
                        if (ids.Any())
                        {
                            // The list item is found by the source template id. Once copied it is
                            // marked Exists, becomes the drag item, and its source-to-new mapping
                            // is recorded.
                            var newItem = ViewModel.Views.ListItems.FirstOrDefault(x => x.Id == viewTemplate.Id);
                            if (newItem != null)
                            {
                                if (ids.ContainsKey(viewTemplate.Id))
                                {
                                    var current = ids[viewTemplate.Id];

                                    newItem.ItemStatus = ItemStatus.Exists;
                                    _selectedDragItem = newItem;
                                    pdv?.ProgressSubProcess(newItem.ItemTitle);
                                    ViewModel.TryAddNewItemMapping(viewTemplate.Id, current);
                                    copiedElements.Add(newItem);
                                }
                            }
                        }
                    }
                }

                // A confirmation dialog is shown only when exactly one template was requested and
                // it was copied. Example: View Template "A" successfully loaded!
                if (copiedElements.Any() && templateItems.Count() == 1)
                {
                    var actionResult = $"View Template \"{copiedElements.First().ItemTitle}\" ";
                    actionResult += copiedElements.Count > 1
                        ? $"and {copiedElements.Count - 1} items successfully loaded!"
                        : "successfully loaded!";
                    var td = new TaskDialog("View Templates Import")
                        {MainInstruction = actionResult, CommonButtons = TaskDialogCommonButtons.Close, DefaultButton = TaskDialogResult.Close};
                    td.Show();
                }
            }
        }
    }
}
