/*
 * Handles selection in the content-mode item lists and loads the selected content into the active
 * Revit document. OnSelectionOption applies a preset (all, loaded, not loaded, none) to the list
 * of the current tab. OnSelectionChanged copies the UI selection into the model and works out the
 * preset from the counts. The shared _isChangingOption flag stops OnSelectionChanged from reacting
 * to selection changes that OnSelectionOption makes itself. OnLoadSelected picks a loader from the
 * file type and the selected tab and wraps it in SetBusy/SetNotBusy; PlaceFamilyType and
 * CopySelectedViewTemplates are two of those loaders and work against _fromDocument.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Controls;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using PriravioRevitUI;
using Common.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ViewType = Autodesk.Revit.DB.ViewType;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        /// <summary>
        /// Applies a preset selection to the list shown for the active tab; when that list
        /// IsViewingTypes, the preset acts on its SubItemList of type rows instead of on the list
        /// itself.
        /// </summary>
        private void OnSelectionOption(SelectionOption option)
        {
            try
            {
                // Set for the whole method and cleared in finally, so selection events raised by
                // the changes below are ignored by OnSelectionChanged, even when a step throws.
                _isChangingOption = true;

                ItemListViewModel model = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == ViewModel.SelectedTab);
                // The ViewsOnSheets tab is served by the Sheets list rather than by a DetailItems
                // entry.
                if (ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                {
                    model = ViewModel.Sheets;
                }

                // With no list for the tab nothing changes; the finally block still clears the
                // flag.
                if (model == null) return;
                if (model.IsViewingTypes)
                {
                    switch (option)
                    {
                        case SelectionOption.All:
                            model.SubItemList.SelectAll();
                            break;

                        case SelectionOption.Loaded:
                            {
                                // With no row of status Exists, nothing is selected and the option
                                // is set back to None.
                                if (!model.SubItemList.Any(x => x.ItemStatus == ItemStatus.Exists)) { model.SelectionOption = SelectionOption.None; break; }
                                model.SubItemList.UnselectAll();

                                // Only rows that both exist and are IsVisibleResult get selected,
                                // so rows hidden by filtering stay unselected; e.g. 5 rows, 3
                                // existing, 1 of those filtered out gives 2 selected rows. The
                                // query is deferred and runs again in ToList.
                                var allLoaded = model.SubItemList.Where(x => x.ItemStatus == ItemStatus.Exists && x.IsVisibleResult);
                                foreach (var item in allLoaded)
                                {
                                    item.IsSelected = true;
                                }
                                model.SubItemList.SelectedListItems = allLoaded.ToList();
                                break;
                            }

                        case SelectionOption.NotLoaded:
                            {
                                // All is true for an empty list as well, so an empty list or one
                                // where every row exists falls back to None.
                                if (model.SubItemList.All(x => x.ItemStatus == ItemStatus.Exists)) { model.SelectionOption = SelectionOption.None; break; }
                                model.SubItemList.UnselectAll();

                                // Selects every visible row whose status is anything other than
                                // Exists.
                                var allExists = model.SubItemList.Where(x => x.ItemStatus != ItemStatus.Exists && x.IsVisibleResult);
                                foreach (var item in allExists)
                                {
                                    item.IsSelected = true;
                                }
                                model.SubItemList.SelectedListItems = allExists.ToList();
                                break;
                            }

                        // UserSelected keeps the selection the user made by hand.
                        case SelectionOption.UserSelected:
                            break;

                        // Any other option, None included, clears the selection.
                        default:
                            model.SubItemList.UnselectAll();
                            model.SubItemList.SelectionOption = SelectionOption.None;
                            break;
                    }
                }
                else
                {
                    // Same presets as above, applied to the list's own items when types are not
                    // shown.
                    switch (option)
                    {
                        case SelectionOption.All:
                            model.SelectAll();
                            break;

                        case SelectionOption.Loaded:
                            {
                                if (!model.Any(x => x.ItemStatus == ItemStatus.Exists)) { model.SelectionOption = SelectionOption.None; break; }
                                model.UnselectAll();

                                var allLoaded = model.Where(x => x.ItemStatus == ItemStatus.Exists && x.IsVisibleResult);
                                foreach (var item in allLoaded)
                                {
                                    item.IsSelected = true;
                                }
                                model.SelectedListItems = allLoaded.ToList();
                                break;
                            }

                        case SelectionOption.NotLoaded:
                            {
                                if (model.All(x => x.ItemStatus == ItemStatus.Exists)) { model.SelectionOption = SelectionOption.None; break; }
                                model.UnselectAll();

                                var allExists = model.Where(x => x.ItemStatus != ItemStatus.Exists && x.IsVisibleResult);
                                foreach (var item in allExists)
                                {
                                    item.IsSelected = true;
                                }
                                model.SelectedListItems = allExists.ToList();
                                break;
                            }

                        case SelectionOption.UserSelected:
                            break;

                        default:
                            model.UnselectAll();
                            model.SelectionOption = SelectionOption.None;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                PresenterBase<ContentModeView, ContentModeViewModel>.LOG.Error(ex);
            }
            finally
            {
                _isChangingOption = false;
            }
        }

        /// <summary>
        /// The command can always run.
        /// </summary>
        private bool CanSelectionOption()
        {
            return true;
        }

        /// <summary>
        /// Called when the UI selection changes; stores the selected items in the model and sets
        /// SelectionOption from how many rows are selected.
        /// </summary>
        private void OnSelectionChanged(IList selectedItems)
        {
            try
            {
                // Skips events raised while OnSelectionOption is changing the selection.
                if (_isChangingOption) return;

                ItemListViewModel model = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == ViewModel.SelectedTab);
                if (ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                {
                    model = ViewModel.Sheets;
                }

                if (model == null) return;
                if (model.IsViewingTypes)
                {
                    model.SubItemList.SelectedListItems = selectedItems;

                    //Sets the Selector to USERSELECTED if number selected and number of items available is different.
                    if (model.SubItemList.ListItems.Count != selectedItems.Count && model.SubItemList.SelectedListItems.Count != 0)
                    {
                        // E.g. 10 rows with 3 selected gives UserSelected; 10 of 10 selected skips
                        // both branches and leaves the option as it was.
                        model.SubItemList.SelectionOption = SelectionOption.UserSelected;
                    }
                    else if (ViewModel.IsSelectable && model.SubItemList.ListItems.Count == 1 && selectedItems.Count == 1)
                    {
                        // A one-row list with its row selected has equal counts and misses the
                        // first branch, so it counts as UserSelected here only when the view model
                        // IsSelectable.
                        model.SubItemList.SelectionOption = SelectionOption.UserSelected;
                    }
                    else
                    {
                        // Only an empty selection resets the option to None; a full selection
                        // keeps whatever option was set.
                        if (model.SubItemList.SelectedListItems.Count == 0)
                        {
                            model.SubItemList.SelectionOption = SelectionOption.None;
                        }
                    }
                }
                else
                {
                    // Same rules as above for a list that is not showing types.
                    model.SelectedListItems = selectedItems;

                    //Sets the Selector to USERSELECTED if number selected and number of items available is different.
                    if (model.ListItems.Count != selectedItems.Count && model.SelectedListItems.Count != 0)
                    {
                        model.SelectionOption = SelectionOption.UserSelected;
                    }
                    else if (ViewModel.IsSelectable && model.ListItems.Count == 1 && selectedItems.Count == 1)
                    {
                        model.SelectionOption = SelectionOption.UserSelected;
                    }
                    else
                    {
                        if (model.SelectedListItems.Count == 0)
                        {
                            model.SelectionOption = SelectionOption.None;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                PresenterBase<ContentModeView, ContentModeViewModel>.LOG.Error(ex);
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
        /// Loads the selected content, picking the loader from the file type and the active tab;
        /// the order of the branches matters because the first test also covers the Families tab.
        /// </summary>
        public void OnLoadSelected(UIApplication application, IList selectedItems)
        {
            PresenterBase<ContentModeView, ContentModeViewModel>.LOG.Debug(ViewModel.Filepath);
            try
            {
                SetBusy();
                // Places family types for a family file on tab 0 or with Families showing types,
                // or for any file on the Families tab while Families shows types.
                if (ViewModel.FileType == RevitFileType.Family && (ViewModel.SelectedTab == 0 || ViewModel.Families.IsViewingTypes) || (ViewModel.SelectedTab == TabContentType.Families && ViewModel.Families.IsViewingTypes))
                {
                    PlaceFamilyType(application);
                }
                else if (ViewModel.SelectedTab == TabContentType.Families)
                {
                    // The Families tab without types and the Harvest tab both load whole families
                    // through the same call.
                    LoadFamily(application, false, null);
                }
                else if (ViewModel.SelectedTab == TabContentType.Harvest)
                {
                    LoadFamily(application, false, null);
                }
                else if (ViewModel.SelectedTab == TabContentType.Views)
                {
                    LoadDraftingViews(application, null);
                }
                else if (ViewModel.SelectedTab == TabContentType.Sheets || ViewModel.SelectedTab == TabContentType.ViewsOnSheets)
                {
                    // With the Sheets list showing types the views are loaded as drafting views,
                    // otherwise the sheets themselves are loaded.
                    if (ViewModel.Sheets.IsViewingTypes)
                    {
                        LoadDraftingViews(application, null);
                    }
                    else
                    {
                        LoadSheets(application, null);
                    }
                }
                else if (ViewModel.SelectedTab == TabContentType.Schedules)
                {
                    LoadSchedules(application, null);
                }
                else if (ViewModel.SelectedTab == TabContentType.Assemblies)
                {
                    LoadAssemblies(application, null);
                }
                else if (ViewModel.SelectedTab == TabContentType.Groups)
                {
                    LoadGroups(application, null);
                }
                else if (ViewModel.SelectedTab == TabContentType.Materials)
                {
                    // The second argument is true only when exactly one item is selected.
                    LoadMaterials(application, selectedItems.Count == 1, null);
                }
            }
            catch (OperationCanceledException ocex)
            {
                LOG.Debug(ocex);
            }
            catch (Exception ex)
            {
                PresenterBase<ContentModeView, ContentModeViewModel>.LOG.Error(ex);
            }
            finally
            {
                // Runs on success, cancellation and failure alike, so the busy state is always
                // cleared.
                SetNotBusy();
            }
        }

        /// <summary>
        /// Command handler that runs only the family-type placement, with the same busy handling
        /// and error logging as OnLoadSelected.
        /// </summary>
        private void OnPlaceFamilyType(UIApplication application)
        {
            try
            {
                LOG.Debug(ViewModel.Filepath);
                SetBusy();
                PlaceFamilyType(application);
            }
            catch (Exception ex)
            {
                PresenterBase<ContentModeView, ContentModeViewModel>.LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private void PlaceFamilyType(UIApplication application)
        {
            // The document is reset and the list of added element ids is cleared before anything
            // is inserted.
            ResetDocument(application);
            RevitApp.AddedElementIds.Clear();
            UIDocument revitUIdoc = application.ActiveUIDocument;
            Document revitDoc = revitUIdoc.Document;


            if (ViewModel.FileType == RevitFileType.Family)
            {
                if (ViewModel.SelectedTab == 0)
                {
                    // Selected types are ordered by category and then by title; when nothing is
                    // selected, every listed type is used instead. The insert call below takes the
                    // whole SubItemList, so this set only drives the alert and the tracking.
                    IEnumerable<ItemViewModel> items =
                        ViewModel.SubItemList.SelectedListItems.Cast<ItemViewModel>().GroupBy(x => x.Category).OrderBy(g => g.Key).SelectMany(g => g.OrderBy(x => x.ItemTitle));
                    if (!items.Any())
                    {
                        items = ViewModel.SubItemList.ListItems.Cast<ItemViewModel>();
                    }
                    // Worked out before InsertFamilySymbols runs, from the statuses the rows had
                    // at that point.
                    bool existsInDocument = items.Any(x => x.ItemStatus == ItemStatus.Exists);

                    bool newCopiedIds = FamilyUtils.InsertFamilySymbols(revitUIdoc.Application, _fromDocument, ViewModel.SubItemList, ViewModel.HasTypeCatalog);

                    // The alert appears only when the insert reported new copies and at least one
                    // of the types was already in the project.
                    if (newCopiedIds && existsInDocument)
                    {
                        FamilyExistsAlertView familyExistsAlertView = new FamilyExistsAlertView(ViewModel.Filename);
                        familyExistsAlertView.ShowDialog();
                    }

                    // The family is looked up in the project by file name, and loads are tracked
                    // only when it is found.
                    _family = revitDoc.GetExistingFamilyInProjectByFilename(ViewModel.Filename);
                    if (_family != null && newCopiedIds)
                    {
                        // E.g. one type is tracked under its own title with count 1, while four
                        // types are tracked as "Multiple Types" with count 4.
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
                    // For a family file viewing nested types, each selected type is loaded from
                    // the nested family one by one.
                    foreach (var item in ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>())
                    {
                        FamilyUtils.LoadSymbolFromNestedFamily(revitUIdoc, _fromDocument, ViewModel.Families, item);
                    }
                }
            }
            else if (ViewModel.SelectedTab == TabContentType.Families || ViewModel.SelectedTab == 0)
            {
                if (ViewModel.Families.IsViewingTypes)
                {
                    // All returns true for an empty selection too, so only parentId == null keeps
                    // the alert from showing.
                    bool allExist = ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>().All(x => x.ItemStatus == ItemStatus.Exists && x.CurrentCopiedId != null);
                    // The parent id comes from the first listed type and is null when the list is
                    // empty.
                    ElementId parentId = ViewModel.Families.SubItemList.ListItems.Cast<ItemViewModel>().Select(x => x.Parent.Id).FirstOrDefault();

                    if (allExist && parentId != null)
                    {
                        // The alert names the parent family as found in the source document.
                        FamilyExistsAlertView familyExistsAlertView = new FamilyExistsAlertView(_fromDocument.GetElement(parentId).Name);
                        familyExistsAlertView.ShowDialog();
                    }

                    // Only the first selected type is passed in for placement; FirstOrDefault
                    // gives null when nothing is selected.
                    FamilyUtils.PlaceFamilySymbol(revitUIdoc.Application, _fromDocument, ViewModel.Families, ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>().FirstOrDefault());

                    foreach (var item in ViewModel.Families.SubItemList.SelectedListItems.Cast<ItemViewModel>())
                    {
                        // A failure while tracking one type is swallowed, so the other types are
                        // still tracked and the placement is not undone.
                        try
                        {
                            Element parentElement = _fromDocument.GetElement(parentId);
                            Track("Family Types", "Load", parentElement.Name, 1, item.ItemTitle, null, true, null);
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
        /// Copies the view templates selected in the Views list from _fromDocument into the active
        /// document, marks their rows as Exists and records a mapping from source id to copied id.
        /// </summary>
        private void CopySelectedViewTemplates(UIApplication application, ProgressBarHandler pdv = null)
        {
            Document revitDoc = application.ActiveUIDocument.Document;
            IEnumerable<ItemViewModel> viewTemplateItems =
                        ViewModel.Views.SelectedListItems.Cast<ItemViewModel>().Where(x => x.ItemType == ItemType.ViewTemplate);

            List<ItemViewModel> copiedViewTemplateItems = new List<ItemViewModel>();
            // With no templates selected, the progress bar is set to a single "Processing" step
            // and the method returns at once.
            if (!viewTemplateItems.Any())
            {
                pdv?.ProgressMainProcess(1, "Processing");
                pdv?.ProgressSubProcess("");
                return;
            }

            // The main progress range equals the number of selected templates, and each copied
            // template moves the sub-process label forward.
            pdv?.ProgressMainProcess(viewTemplateItems.Count(), string.Format("Loading {0} View Templates...", viewTemplateItems.Count()));
            foreach (var viewTemplateItem in viewTemplateItems)
            {
                // Templates are found in the source document by the id of their row.
                View viewTemplate = _fromDocument.GetViewTemplate(x => x.Id == viewTemplateItem.Id);
                if (viewTemplate != null)
                {
                    Dictionary<ElementId, ElementId> copiedViewTemplateIds = DuplicateViewUtils.DuplicateViewTemplate(_fromDocument, viewTemplate, revitDoc, false);
                    if (copiedViewTemplateIds.Any())
                    {
                        var item = ViewModel.Views.ListItems.FirstOrDefault(x => x.Id == viewTemplate.Id);
                        // A row is updated only if the duplicate result has an entry for this
                        // template's source id.
                        if (item != null && copiedViewTemplateIds.ContainsKey(viewTemplate.Id))
                        {
                            ElementId copiedId = copiedViewTemplateIds[viewTemplate.Id];
                            item.ItemStatus = ItemStatus.Exists;
                            // After the loop this holds the last template that was copied.
                            _selectedDragItem = item;
                            pdv?.ProgressSubProcess(item.ItemTitle);
                            // Records which element in the active document the source template
                            // became.
                            ViewModel.TryAddNewItemMapping(viewTemplate.Id, copiedId);
                            copiedViewTemplateItems.Add(item);
                        }
                    }
                }
            }

            // The confirmation dialog appears only when a single template was selected and it was
            // copied; then it reads View Template "<title>" successfully loaded!
            if (copiedViewTemplateItems.Any() && viewTemplateItems.Count() == 1)
            {
                TaskDialog td = new TaskDialog("View Templates Import")
                {
                    MainInstruction = "View Template \"" + copiedViewTemplateItems.First().ItemTitle + "\" ",
                    CommonButtons = TaskDialogCommonButtons.Close,
                    DefaultButton = TaskDialogResult.Close
                };
                td.MainInstruction += (copiedViewTemplateItems.Count > 1) ? string.Format("and {0} items successfully loaded!", copiedViewTemplateItems.Count - 1) : "successfully loaded!";
                td.Show();
            }
        }
    }
}
