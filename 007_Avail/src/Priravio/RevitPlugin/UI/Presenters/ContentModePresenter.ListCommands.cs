/*
 * Handles the list commands of the content browser. These cover exporting a listed view to a PNG
 * beside the source file, switching tabs, previewing views, and drilling into sheets and families
 * and back out. They also expand or collapse groups, toggle the Display This filter, and start
 * drags of items into the active Revit model. The handlers share the source document in
 * _fromDocument and the view model's drill state: a list's IsViewingTypes flag and its SubItemList
 * are set together on drill-in and cleared together by OnBrowseBack or ResetState. Dragging
 * funnels through Drag, which builds a payload of view model, source document and item for a
 * DropHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.ViewModels;
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Extensions;
using AVAIL.UI.Core.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.Properties;
using Avail.RevitPlugin.UI.Views;
using AVAIL.UI.Core;
using AVAIL.UI.Core.Controls;
using View = Autodesk.Revit.DB.View;
using ViewSheet = Autodesk.Revit.DB.ViewSheet;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region COMMANDS

        #region OnExportImage

        /// <summary>
        /// Exports one view to a PNG next to the source file. The export runs inside a transaction
        /// that is rolled back at the end, so the white schedule background set for the image does
        /// not stay in the document. Export failures and rename failures are logged separately, so
        /// a failed export still reaches the rename search and the rollback.
        /// </summary>
        private void OnExportImage(UIApplication application, ItemViewModel listItem)
        {
            try
            {
                SetBusy();

                // The transaction is needed because setting the schedule parameter modifies the
                // document; the using declaration disposes it if an exception skips the rollback.
                using var transaction = new Transaction(_fromDocument, "PRIRAVIO Export View as Image");
                transaction.Start();

                ElementId id = listItem.Id;

                try
                {
                    // Only schedules and panel schedules get the background change; other views
                    // are exported as they are.
                    if (_fromDocument.GetElement(id) is View view && (view.ViewType == ViewType.Schedule || view.ViewType == ViewType.PanelSchedule))
                    {
                        view.get_Parameter(BuiltInParameter.VIEW_ATTR_SKETCH_GRID_BLOCK_COLOR).Set((int)ScheduleBackgroundColor.White);
                    }
                }
                catch
                {
                    // Ignore failure to set the schedule background as some schedules might not support this - e.g. multi-category schedules
                }

                var viewIds = new List<ElementId>
                {
                    id
                };

                // The target is the source file's path with its extension swapped, e.g.
                // Lib\Model.rvt becomes Lib\Model.png. This path is also given to Revit as the
                // export path, and its name part starts the search pattern below.
                string path = Path.ChangeExtension(ViewModel.OriginalFilepath, ".png");

                var iceOptions = new ImageExportOptions
                {
                    FilePath = path,
                    HLRandWFViewsFileType = ImageFileType.PNG,
                    ShadowViewsFileType = ImageFileType.PNG,
                    ImageResolution = ImageResolution.DPI_600,
                    ShouldCreateWebSite = false,
                    ExportRange = ExportRange.SetOfViews,
                    ZoomType = ZoomFitType.FitToPage,
                    Zoom = 100
                };

                // With ExportRange.SetOfViews the export uses only this list, here a single view.
                iceOptions.SetViewsAndSheets(viewIds);

                try
                {
                    _fromDocument.ExportImage(iceOptions);
                }
                catch (Exception ex)
                {
                    LOG.Error($"{nameof(OnExportImage)}(): Failed to export view as image - view: {listItem.ItemTitle} - ERROR ", ex);
                }

                try
                {
                    string modelFileName = RevitThumbnail.CleanFileName(listItem.ItemTitle).Replace(".", "-");

                    // Revit's output name starts with the model's file name and ends with the
                    // cleaned view title, each dot turned into a hyphen, so for "Model.rvt" a title
                    // cleaned to "A.1" is searched as "Model*A-1.png". The search covers only the
                    // model's folder, and if several files match, the first one returned is used.
                    string[] files = Directory.GetFiles(Path.GetDirectoryName(ViewModel.OriginalFilepath),
                        $"{Path.GetFileNameWithoutExtension(path)}*{modelFileName}.png",
                        SearchOption.TopDirectoryOnly);

                    // When no file matches, nothing is renamed and no error is logged.
                    if (files.Length > 0)
                    {
                        string fileName = files.First();

                        // File.Move fails when the destination exists, so an earlier image at the
                        // same path is deleted first and replaced by the new one.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }

                        File.Move(fileName, path);
                    }
                }
                catch (Exception ex)
                {
                    LOG.Error($"{nameof(OnExportImage)}(): Failed to rename image file from view: {listItem.ItemTitle} - ERROR ", ex);
                }

                // Undoes the schedule background change; the exported file is already on disk and
                // is not affected by the rollback.
                transaction.RollBack();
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
        /// Every Can* method in this file returns true, so these checks never disable a command.
        /// </summary>
        private bool CanExportImage() => true;

        #endregion

        #region OnTabSelectionChange

        /// <summary>
        /// Maps a requested tab to the tab actually shown. When the Sheets or Families list is
        /// drilled into (IsViewingTypes), choosing that tab shows its sub-list tab instead, so the
        /// user lands back in the drilled-in list rather than the top-level one.
        /// </summary>
        public void OnTabSelectionChange(UIApplication application, TabContentType tabType)
        {
            try
            {
                // Reset selected tab to Views on Sheets if we are currently on the Sheets tab and are viewing types
                if (tabType == TabContentType.Sheets && ViewModel.Sheets.IsViewingTypes)
                {
                    ViewModel.SelectedTab = TabContentType.ViewsOnSheets;
                }
                // Reset selected tab to Family Types if we are currently on the Families tab and are viewing types
                else if (tabType == TabContentType.Families && ViewModel.Families.IsViewingTypes)
                {
                    ViewModel.SelectedTab = TabContentType.FamilyTypes;
                }
                else
                {
                    ViewModel.SelectedTab = tabType;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private bool CanTabSelectionChange() => true;

        #endregion

        #region OnShowPreview

        /// <summary>
        /// Opens a preview window for drafting views, legends and sheets looked up by id in the
        /// source document. Any other item type, or an id that is not found, leaves view null and
        /// nothing is shown.
        /// </summary>
        private void ShowPreviewControl(UIApplication application, ItemViewModel itemViewModel)
        {
            try
            {
                SetBusy();
                ResetDocument(application);

                View view = null;
                switch (itemViewModel.ItemType)
                {
                    case ItemType.DraftingView:
                        view = _fromDocument.GetDraftingView(x => x.Id == itemViewModel.Id);
                        break;

                    case ItemType.Legend:
                        view = _fromDocument.GetLegend(x => x.Id == itemViewModel.Id);
                        break;

                    case ItemType.Sheet:
                        view = _fromDocument.GetSheet(x => x.Id == itemViewModel.Id);
                        break;
                }

                if (view != null)
                {
                    var previewControlView = new PreviewControlView(_fromDocument, view);
                    previewControlView.ShowDialog();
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

        private bool CanShowPreviewControl() => true;

        #endregion

        #region OnShowFamilyDetail

        /// <summary>
        /// Drills into a sheet or a family. The item becomes the only selection, its sub-list is
        /// built and becomes the list's SubItemList, and the list is flagged as viewing types;
        /// OnBrowseBack and ResetState undo this state. Sheets are handled here too. For sheets the
        /// selected tab also switches to ViewsOnSheets, while for families the tab is left as is.
        /// </summary>
        private void OnShowFamilyDetail(UIApplication application, ItemViewModel selectedListItem)
        {
            try
            {
                SetBusy();

                if (selectedListItem.ItemType == ItemType.Sheet)
                {
                    try
                    {
                        if (_fromDocument.GetElement(selectedListItem.Id) is ViewSheet sheet)
                        {
                            ViewModel.Sheets.SelectedListItems.Clear();
                            selectedListItem.IsSelected = true;
                            ViewModel.Sheets.SelectedListItems.Add(selectedListItem);
                            BuildViewsOnSheetList(selectedListItem, sheet);

                            ViewModel.Sheets.SubItemList = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project);
                            // The list shown is the item's own SubItemList, taken after
                            // BuildViewsOnSheetList ran. It is then tagged ViewsOnSheets so
                            // OnBrowseBack can tell which parent tab to return to.
                            ViewModel.Sheets.SubItemList = selectedListItem.SubItemList;
                            ViewModel.Sheets.SubItemList.TabContentType = TabContentType.ViewsOnSheets;
                            ViewModel.Sheets.SubItemList.IsViewingTypes = true;

                            ViewModel.Sheets.IsViewingTypes = true;
                            ViewModel.SelectedTab = TabContentType.ViewsOnSheets;
                        }
                        
                        // The drill is tracked even when the id does not resolve to a sheet,
                        // unlike the family branch, which tracks only a resolved family.
                        Track(Mappings.ITEM_TYPE_MAPPING[ItemType.Sheet], "Drill", selectedListItem.ItemTitle);
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("OnShowFamilyDetail - ERROR ", ex);
                    }
                }

                // Nested families take the same path and are tracked under the Family mapping.
                if (selectedListItem.ItemType == ItemType.Family || selectedListItem.ItemType == ItemType.NestedFamily)
                {
                    try
                    {
                        if (_fromDocument.GetElement(selectedListItem.Id) is Family family)
                        {
                            ViewModel.Families.SelectedListItems.Clear();
                            selectedListItem.IsSelected = true;
                            ViewModel.Families.SelectedListItems.Add(selectedListItem);
                            // Family types are built against the active UI document's Document,
                            // not against _fromDocument.
                            BuildFamilyTypesList(application.ActiveUIDocument.Document, selectedListItem, family);

                            ViewModel.Families.SubItemList = new ItemListViewModel(BrowserMode.ContentMode, ViewModel.FileType);
                            ViewModel.Families.SubItemList = selectedListItem.SubItemList;
                            ViewModel.Families.SubItemList.TabContentType = TabContentType.FamilyTypes;
                            ViewModel.Families.SubItemList.IsViewingTypes = true;

                            ViewModel.Families.IsViewingTypes = true;

                            Track(Mappings.ITEM_TYPE_MAPPING[ItemType.Family], "Drill", selectedListItem.ItemTitle);
                        }
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("OnShowFamilyDetail - ERROR ", ex);
                    }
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

        private bool CanShowFamilyDetail() => true;

        #endregion

        #region OnBrowseBack

        /// <summary>
        /// Leaves a drilled-in list: clears both IsViewingTypes flags, disposes the sub-list and
        /// returns to the parent tab. The list's TabContentType picks the parent, so it must match
        /// what OnShowFamilyDetail set. Any other tab type does nothing.
        /// </summary>
        private void OnBrowseBack(UIApplication application, ItemListViewModel itemListViewModel)
        {
            try
            {
                if (itemListViewModel.TabContentType == TabContentType.FamilyTypes)
                {
                    ViewModel.Families.SubItemList.IsViewingTypes = false;
                    ViewModel.Families.IsViewingTypes = false;
                    ViewModel.Families.SubItemList.Dispose();
                    ViewModel.SelectedTab = TabContentType.Families;
                }
                else if (itemListViewModel.TabContentType == TabContentType.ViewsOnSheets)
                {
                    ViewModel.Sheets.SubItemList.IsViewingTypes = false;
                    ViewModel.Sheets.IsViewingTypes = false;
                    ViewModel.Sheets.SubItemList.Dispose();
                    ViewModel.SelectedTab = TabContentType.Sheets;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Clears drill state on both lists without changing the selected tab, touching only lists
        /// whose IsViewingTypes is set. Unlike the command handlers, it does not catch exceptions
        /// itself.
        /// </summary>
        public void ResetState()
        {
            if (ViewModel.Families.IsViewingTypes)
            {
                ViewModel.Families.SubItemList.IsViewingTypes = false;
                ViewModel.Families.IsViewingTypes = false;
                ViewModel.Families.SubItemList.Dispose();
            }

            if (ViewModel.Sheets.IsViewingTypes)
            {
                ViewModel.Sheets.SubItemList.IsViewingTypes = false;
                ViewModel.Sheets.IsViewingTypes = false;
                ViewModel.Sheets.SubItemList.Dispose();
            }
        }

        private bool CanBrowseBack() => true;

        #endregion

        #region OnClick

        private void OnClick(UIApplication application, ItemViewModel item)
        {
            try
            {
                ViewModel.SelectedItem = item;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private bool CanClick() => true;

        #endregion

        #region OnDoubleClick

        /// <summary>
        /// Previews only drafting views, sheets and legends whose id still resolves in the source
        /// document. Every double click is tracked, whether or not a preview opened.
        /// </summary>
        public void OnDoubleClick(UIApplication application, ItemViewModel item)
        {
            try
            {
                if (item.ItemType == ItemType.DraftingView || item.ItemType == ItemType.Sheet || item.ItemType == ItemType.Legend)
                {
                    if (_fromDocument.GetElement(item.Id) != null)
                    {
                        ShowPreviewControl(application, item);
                    }
                }

                Track(Mappings.ITEM_TYPE_MAPPING[item.ItemType], "Double Click", item.ItemTitle);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private bool CanDoubleClick() => true;

        #endregion

        #region OnExpandCollapseGroups

        /// <summary>
        /// Flips IsExpandAll on the list and applies the new value to each group expander of that
        /// list's control. The control is found by a name built from the tab type, e.g.
        /// TabContentType.Families looks for mFamiliesListView, so control names must follow that
        /// pattern. Groups are searched under the first StackPanel inside the control; when none is
        /// found, only the flag changes.
        /// </summary>
        public void OnExpandCollapseGroups(UIApplication application, ItemListViewModel itemListViewModel)
        {
            try
            {
                itemListViewModel.IsExpandAll = !itemListViewModel.IsExpandAll;

                var commandListView =
                    View.mTabControl.FindVisualChildByName<CommandListView>($"m{itemListViewModel.TabContentType}ListView");

                var stackPanelGroupItem = commandListView.FindVisualChild<StackPanel>();

                if (stackPanelGroupItem != null)
                {
                    foreach (object child in stackPanelGroupItem.Children)
                    {
                        if (child is GroupItem groupItem)
                        {
                            var expander = groupItem.FindVisualChild<Expander>();

                            if (expander != null)
                            {
                                expander.IsExpanded = itemListViewModel.IsExpandAll;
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
        private bool CanExpandCollapseGroups() => true;

        #endregion

        #region OnToggleDisplayThis

        /// <summary>
        /// Toggles the Display This mode over every detail list. The tab control is made
        /// transparent and IsLoadingTabs is set while the lists refresh; afterwards the control is
        /// shown again and laid out. IsLoadingTabs and the busy state are reset in finally, even on
        /// error.
        /// </summary>
        private void ToggleDisplayThis(UIApplication application)
        {
            try
            {
                SetBusy();

                View.mTabControl.Opacity = 0;
                ViewModel.IsLoadingTabs = true;

                if (ViewModel.IsViewingDisplayThis)
                {
                    ViewModel.IsViewingDisplayThis = false;

                    // Turning the mode off shows hidden items again and treats each list as having
                    // visible items.
                    foreach (var itemListViewModel in ViewModel.DetailItems)
                    {
                        itemListViewModel.CanSeeHiddenItems = true;
                        itemListViewModel.HasVisibleItems = true;
                        itemListViewModel.RefreshView();
                    }
                }
                else
                {
                    ViewModel.IsViewingDisplayThis = true;
                    int i = 0;

                    foreach (var itemListViewModel in ViewModel.DetailItems)
                    {
                        itemListViewModel.CanSeeHiddenItems = false;

                        // Turning it on hides hidden items and marks a list as empty when none of
                        // its items is visible. The selected tab index is set for each list with
                        // visible items, so the last such list wins: with lists 0 and 2 visible
                        // and list 1 empty, index 2 is selected. The index counts position in
                        // DetailItems, and it stays unchanged when no list has a visible item.
                        if (itemListViewModel.FirstOrDefault(x => x.IsVisible) == null)
                        {
                            itemListViewModel.HasVisibleItems = false;
                        }
                        else
                        {
                            itemListViewModel.HasVisibleItems = true;
                            ViewModel.SelectedTabIndex = i;
                        }

                        itemListViewModel.RefreshView();
                        i += 1;
                    }
                }

                View.mTabControl.Opacity = 1;
                View.UpdateLayout();
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
                ViewModel.IsLoadingTabs = false;
            }
        }

        private bool CanToggleDisplayThis() => true;

        #endregion

        #region OnDrag

        /// <summary>
        /// Internal and external drags differ only in the externalDrag flag passed to Drag. The
        /// Revit window is reactivated afterwards whether or not the drag succeeded.
        /// </summary>
        private void OnDrag(UIApplication application, IList items)
        {
            try
            {
                LOG.Debug($"Drag started");
                Drag(application, items);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                RevitApp.ActivateRevitWindow();
            }
        }

        public void ExternalDrag(UIApplication application, IList items)
        {
            try
            {
                LOG.Debug($"External Drag started");
                Drag(application, items, true);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                RevitApp.ActivateRevitWindow();
            }
        }

        /// <summary>
        /// Starts a drag or a direct placement. A null item list drags the whole file: the file is
        /// upgraded first if required, the payload carries no item, and OnDragIdling is hooked to
        /// Idling after the drop. Otherwise only the first item is used and the source document is
        /// reset first. Where a drop is made, the payload is an array of view model, source
        /// document and item (or null), handed to DropHandler either through
        /// UIApplication.DoDragDrop or, for external drags, directly through Execute.
        /// </summary>
        private void Drag(UIApplication application, IList items, bool externalDrag = false)
        {
            if (items == null)
            {
                if (ViewModel.RequiresUpgrade)
                {
                    UpgradeFile(application);
                }
            }
            else
            {
                ResetDocument(application);
            }

            var dropHandler = new DropHandler(PluginService);
            SetBusy();
            // _hasDragged and _preDraggedActiveView are recorded before any drop. _hasDragged is
            // cleared again only on the whole-file and generic paths; it stays set after the
            // drafting-view, fabrication and material paths.
            _hasDragged = true;
            _preDraggedActiveView = application.ActiveUIDocument.ActiveView;

            if (items == null)
            {
                var list = new object[]
                {
                        ViewModel,
                        _fromDocument,
                        null
                };

                // For external drags of the whole file, Execute is called without a CanExecute
                // check.
                if (externalDrag)
                {
                    dropHandler.Execute(application.ActiveUIDocument, list);
                }
                else
                {
                    UIApplication.DoDragDrop(list, dropHandler);
                }

                _hasDragged = false;

                SetNotBusy();

                RevitApp.UIControlledApplication.Idling += OnDragIdling;
            }
            else
            {
                // Only the first selected item is dragged, and it also becomes the selected item.
                ViewModel.SelectedItem = _selectedDragItem = items[0] as ItemViewModel;

                Track(Mappings.ITEM_TYPE_MAPPING[_selectedDragItem.ItemType], "Drag", _selectedDragItem.ItemTitle, 1, ViewModel.Title);

                var list = new object[]
                {
                    ViewModel,
                    _fromDocument,
                    _selectedDragItem
                };

                // The source drafting view is matched by id, the target by name in the active
                // view's document. If a same-named drafting view already exists in the target, or
                // the source view has no reference elements, the view goes through the drop
                // handler. Otherwise placement is deferred to _postPlaceFileOnDragEvent.
                if (_selectedDragItem.ItemType == ItemType.DraftingView)
                {
                    List<ItemViewModel> draggedViews = GetDraggedViews(_selectedDragItem);
                    ViewDrafting draftingView = _fromDocument.GetDraftingView(element => draggedViews.Select(o => o.Id).Contains(element.Id));

                    ViewDrafting activeDraftingView = _currentActiveView.Document
                        .GetDraftingView(
                            element => draggedViews.Select(o => o.ItemTitle).Contains(element.Name));

                    if (activeDraftingView != null)
                    {
                        try
                        {
                            LOG.Debug($"DoDragDrop called (activeDraftingView != null) for view: {activeDraftingView.Name}");

                            // When CanExecute rejects an external drop against InvalidElementId,
                            // the code falls back to an interactive DoDragDrop.
                            if (externalDrag && dropHandler.CanExecute(application.ActiveUIDocument, list, ElementId.InvalidElementId))
                            {
                                dropHandler.Execute(application.ActiveUIDocument, list);
                            }
                            else
                            {
                                UIApplication.DoDragDrop(list, dropHandler);
                            }
                        }
                        catch (Exception ex)
                        {
                            LOG.Error("Failed to drag and drop drafting view - ERROR ", ex);
                        }
                        finally
                        {
                            SetNotBusy();
                        }
                    }
                    else if (draftingView != null && !draftingView.ContainsReferenceElements())
                    {
                        try
                        {
                            LOG.Debug($"DoDragDrop Called (draftingView != null && !referencedElementIds.Any()) on Drafting View '{draftingView.Name}'");

                            if (externalDrag && dropHandler.CanExecute(application.ActiveUIDocument, list, ElementId.InvalidElementId))
                            {
                                dropHandler.Execute(application.ActiveUIDocument, list);
                            }
                            else
                            {
                                UIApplication.DoDragDrop(list, dropHandler);
                            }
                        }
                        catch (Exception ex)
                        {
                            LOG.Error("Failed to drag and drop drafting view - ERROR ", ex);
                        }
                        finally
                        {
                            SetNotBusy();
                        }
                    }
                    else
                    {
                        _postPlaceFileOnDragEvent.Raise();
                    }
                }
                else if (_selectedDragItem.ItemType == ItemType.FabricationPart)
                {
                    // Fabrication parts are placed from the item's path, and materials are loaded,
                    // without going through the drop handler.
                    Fabrication.PlaceFabricationPart(application, _selectedDragItem.ItemPath);
                }
                else if (_selectedDragItem.ItemType == ItemType.Material)
                {
                    LoadMaterials(application);
                }
                else
                {
                    LOG.Debug($"Calling DoDragDrop (Tab != Views)");

                    if (externalDrag && dropHandler.CanExecute(application.ActiveUIDocument, list, ElementId.InvalidElementId))
                    {
                        dropHandler.Execute(application.ActiveUIDocument, list);
                    }
                    else
                    {
                        UIApplication.DoDragDrop(list, dropHandler);
                    }

                    _hasDragged = false;

                    SetNotBusy();
                }
            }
        }

        #endregion

        #region OnLoadMaterials

        /// <summary>
        /// Command form of LoadMaterials, wrapped in the busy state and error logging. The material
        /// drag path calls LoadMaterials directly, under the busy state already set by Drag.
        /// </summary>
        public void OnLoadMaterials(UIApplication application)
        {
            try
            {
                SetBusy();
                LoadMaterials(application);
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

        #endregion

        #endregion
    }
}
