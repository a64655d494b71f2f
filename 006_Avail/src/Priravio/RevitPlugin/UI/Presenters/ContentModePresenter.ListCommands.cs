/*
 * Handles the content browser's commands: exporting a view as a PNG, switching tabs, drilling into
 * a sheet's views or a family's types and back out, previewing views, expanding or collapsing
 * groups, filtering to visible items, and dragging items into Revit. Most handlers work on the
 * source document `_fromDocument` and the shared `ViewModel`. Long-running handlers call `SetBusy`
 * inside the try and `SetNotBusy` in a finally, so the busy state clears even when a step throws.
 * Drill-down state lives in the `IsViewingTypes` flags and `SubItemList` of `ViewModel.Sheets` and
 * `ViewModel.Families`, which `OnTabSelectionChange`, `OnBrowseBack` and `ResetState` read and
 * undo. Every `Can*` method here returns true, so these commands are always enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Lighting;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Handlers;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.Extensions;
using Newtonsoft.Json;
using RevitThumbnail = Avail.RevitPlugin.UI.Helpers.RevitThumbnail;
using Avail.RevitPlugin.UI.Enums;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region Commands

        /// <summary>
        /// Exports the item's view to a PNG beside the library file. The view's graphics style may
        /// be changed first, and the whole transaction is rolled back at the end, so only the
        /// exported image keeps that change.
        /// </summary>
        private void OnExportImage(UIApplication application, ItemViewModel listItem)
        {
            try
            {
                SetBusy();

                // A transaction is needed because setting the view parameter modifies the
                // document; `RollBack` at the end discards that edit.
                using (var transaction = new Transaction(_fromDocument, "PRIRAVIO Export View as Image"))
                {
                    transaction.Start();

                    var activeElementId = listItem.Id;

                    IList<ElementId> views;
                    // Any failure to find the view or set the parameter is swallowed, so the
                    // export still runs with the view's current style.
                    try
                    {
                        var activeView = _fromDocument.GetElement(activeElementId) as View;

                        if (activeView != null)
                        {
                            // Only 3D and walkthrough views get their `MODEL_GRAPHICS_STYLE`
                            // parameter overwritten; other views are exported as they are.
                            if (activeView.ViewType == ViewType.ThreeD || activeView.ViewType == ViewType.Walkthrough)
                            {
                                activeView.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE).Set(6);
                            }
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                    views = new List<ElementId>
                    {
                        activeElementId
                    };

                    // The target name comes from the library file, so a library file "Details.rvt"
                    // gives "Details.png" in the same folder.
                    var filePath = Path.ChangeExtension(ViewModel.OriginalFilepath, ".png");

                    ImageExportOptions imgExportOptions = new ImageExportOptions
                    {
                        FilePath = filePath,
                        HLRandWFViewsFileType = ImageFileType.PNG,
                        ShadowViewsFileType = ImageFileType.PNG,
                        ImageResolution = ImageResolution.DPI_600,
                        ShouldCreateWebSite = false,
                        ExportRange = ExportRange.SetOfViews,
                        ZoomType = ZoomFitType.Zoom,
                        Zoom = 100
                    };

                    // With `ExportRange.SetOfViews` the export covers exactly the views set here,
                    // which is the single selected view.
                    imgExportOptions.SetViewsAndSheets(views);
                    try
                    {
                        // An export failure is only logged, so the rename step below still runs
                        // and simply finds nothing to move if no image was written.
                        _fromDocument.ExportImage(imgExportOptions);
                    }
                    catch (Exception e)
                    {
                        LOG.Error("ExportImage(): Failed to export view as image - view: " + listItem.ItemTitle + " - ERROR ", e);
                    }

                    try
                    {
                        // The view title is cleaned and its dots are turned into hyphens to match
                        // the exported file's name. For a library "Details" and a title "Detail
                        // 1.2", the search pattern becomes "Details*Detail 1-2.png", assuming the
                        // cleaning leaves that title unchanged.
                        var newFileName = Avail.RevitPlugin.UI.Helpers.RevitThumbnail.CleanFileName(listItem.ItemTitle).Replace(".", "-");
                        // The search covers only the library folder and matches names that start
                        // with the library file name and end with the cleaned view title.
                        var filesWithNewName = Directory.GetFiles(Path.GetDirectoryName(ViewModel.OriginalFilepath), $"{Path.GetFileNameWithoutExtension(filePath)}*{newFileName}.png", SearchOption.TopDirectoryOnly);
                        // When nothing matches, no file is renamed and the image keeps whatever
                        // name the export gave it.
                        if (filesWithNewName.Any())
                        {
                            // If several files match, the first one in the order
                            // `Directory.GetFiles` returns is used.
                            var oldFile = filesWithNewName.First();

                            // `File.Move` throws when the destination exists, so an earlier export
                            // at `filePath` is deleted first and gets replaced.
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                            }

                            File.Move(oldFile, filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        LOG.Error("ExportImage(): Failed to rename image file from view: " + listItem.ItemTitle + " - ERROR ", e);
                    }

                    // Runs on every path that reaches it, including failed exports, so the
                    // graphics style change never stays in the source document.
                    transaction.RollBack();
                }
            }
            catch (Exception e)
            {
                // This catch handles failures outside the inner handlers, such as starting the
                // transaction.
                LOG.Error(e);
            }
            finally
            {
                SetNotBusy();
            }
        }

        private bool CanExportImage()
        {
            return true;
        }

        /// <summary>
        /// While a Sheets or Families tab is drilled in, selecting it redirects to its sub tab.
        /// This keeps the drill-down list on screen until `OnBrowseBack` clears the flag.
        /// </summary>
        public void OnTabSelectionChange(UIApplication application, TabContentType tabType)
        {
            try
            {
                if (tabType == TabContentType.Sheets && ViewModel.Sheets.IsViewingTypes)
                {
                    ViewModel.SelectedTab = TabContentType.ViewsOnSheets;
                }
                else if (tabType == TabContentType.Families && ViewModel.Families.IsViewingTypes)
                {
                    ViewModel.SelectedTab = TabContentType.FamilyTypes;
                }
                else
                {
                    ViewModel.SelectedTab = tabType;
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private bool CanTabSelectionChange()
        {
            return true;
        }

        /// <summary>
        /// Shows a modal preview of a drafting view, legend or sheet. The document is reset first,
        /// then the view is looked up by Id with the finder that matches the item type.
        /// </summary>
        private void ShowPreviewControl(UIApplication application, ItemViewModel itemViewModel)
        {
            try
            {
                SetBusy();

                ResetDocument(application);

                View view;
                switch (itemViewModel.ItemType)
                {
                    // Item types not listed here leave `view` null, so no dialog opens and the
                    // method only toggles the busy state.
                    case ItemType.DraftingView:
                        view = _fromDocument.GetDraftingView(x => x.Id == itemViewModel.Id);
                        break;

                    case ItemType.Legend:
                        view = _fromDocument.GetLegend(x => x.Id == itemViewModel.Id);
                        break;

                    case ItemType.Sheet:
                        view = _fromDocument.GetSheet(x => x.Id == itemViewModel.Id);
                        break;

                    default:
                        view = null;
                        break;
                }

                if (view != null)
                {
                    var previewView = new PreviewControlView(_fromDocument, view);
                    // `ShowDialog` blocks until the preview closes, so `SetNotBusy` in the finally
                    // runs only after the user dismisses it.
                    previewView.ShowDialog();
                }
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

        private bool CanShowPreviewControl()
        {
            return true;
        }

        /// <summary>
        /// Drills into a sheet or a family. The selection is narrowed to the clicked item, its sub
        /// list is built, and the sub list is marked as viewing types. Other item types are
        /// ignored.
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
                        if (_fromDocument.GetElement(selectedListItem.Id) is ViewSheet viewSheet)
                        {
                            // The previous selection is cleared so the drilled item is the only
                            // selected sheet.
                            ViewModel.Sheets.SelectedListItems.Clear();
                            selectedListItem.IsSelected = true;
                            ViewModel.Sheets.SelectedListItems.Add(selectedListItem);

                            // Fills `selectedListItem.SubItemList` with the sheet's views; the
                            // lines below then make that list the tab's sub list.
                            BuildViewsOnSheetList(selectedListItem, viewSheet);

                            ViewModel.Sheets.SubItemList = new ItemListViewModel(BrowserMode.ContentMode, RevitFileType.Project, false);
                            ViewModel.Sheets.SubItemList = selectedListItem.SubItemList;
                            ViewModel.Sheets.SubItemList.TabContentType = TabContentType.ViewsOnSheets;
                            ViewModel.Sheets.SubItemList.IsViewingTypes = true;
                            ViewModel.Sheets.IsViewingTypes = true;
                            // The sheet branch switches the tab to `ViewsOnSheets` directly. The
                            // family branch below only sets the flags, and the switch then happens
                            // through `OnTabSelectionChange`.
                            ViewModel.SelectedTab = TabContentType.ViewsOnSheets;
                        }
                        // This tracking call sits outside the `ViewSheet` check, so a drill is
                        // recorded even when the Id does not resolve to a sheet.
                        Track(Mappings.ITEM_TYPE_MAPPING[ItemType.Sheet], "Drill", selectedListItem.ItemTitle);
                    }
                    catch (Exception e)
                    {
                        LOG.Error("OnShowFamilyDetail - ERROR ", e);
                    }
                }
                else if (selectedListItem.ItemType == ItemType.Family || selectedListItem.ItemType == ItemType.NestedFamily)
                {
                    try
                    {
                        if (_fromDocument.GetElement(selectedListItem.Id) is Family family)
                        {
                            ViewModel.Families.SelectedListItems.Clear();
                            selectedListItem.IsSelected = true;
                            ViewModel.Families.SelectedListItems.Add(selectedListItem);

                            // The types list is built against the active UI document, while the
                            // family itself is resolved from `_fromDocument`.
                            BuildFamilyTypesList(application.ActiveUIDocument.Document, selectedListItem, family);

                            ViewModel.Families.SubItemList = new ItemListViewModel(BrowserMode.ContentMode, ViewModel.FileType, false);
                            ViewModel.Families.SubItemList = selectedListItem.SubItemList;
                            ViewModel.Families.SubItemList.TabContentType = TabContentType.FamilyTypes;
                            ViewModel.Families.SubItemList.IsViewingTypes = true;
                            ViewModel.Families.IsViewingTypes = true;
                            // Unlike the sheet branch, a family drill is tracked only after the
                            // element resolved to a `Family`.
                            Track(Mappings.ITEM_TYPE_MAPPING[ItemType.Family], "Drill", selectedListItem.ItemTitle);
                        }
                    }
                    catch (Exception e)
                    {
                        LOG.Error("OnShowFamilyDetail - ERROR ", e);
                    }
                }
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

        private bool CanShowFamilyDetail()
        {
            return true;
        }

        /// <summary>
        /// Undoes a drill-down for the list's tab. Both `IsViewingTypes` flags are cleared before
        /// the sub list is disposed, and the parent tab is selected again. Lists of any other tab
        /// type are left untouched.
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
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        /// <summary>
        /// Clears any open family or sheet drill-down the same way `OnBrowseBack` does, but leaves
        /// `SelectedTab` unchanged. It has no try/catch, so exceptions reach the caller.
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

        private bool CanBrowseBack()
        {
            return true;
        }

        /// <summary>
        /// Records the clicked item as the view model's current selection; nothing else happens on
        /// a single click.
        /// </summary>
        private void OnClick(UIApplication application, ItemViewModel item)
        {
            try
            {
                ViewModel.SelectedItem = item;
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private bool CanClick()
        {
            return true;
        }

        public void OnDoubleClick(UIApplication application, ItemViewModel item)
        {
            try
            {
                // Only the item types that ShowPreviewControl handles open a preview.
                if ((item.ItemType == ItemType.DraftingView) || (item.ItemType == ItemType.Sheet) || (item.ItemType == ItemType.Legend))
                {
                    // The preview opens only when the Id still resolves in the source document.
                    if (_fromDocument.GetElement(item.Id) != null)
                    {
                        ShowPreviewControl(application, item);
                    }
                }

                // Every double-click is tracked, including item types that open no preview.
                Track(Mappings.ITEM_TYPE_MAPPING[item.ItemType], "Double Click", item.ItemTitle);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private bool CanDoubleClick()
        {
            return true;
        }

        /// <summary>
        /// Flips `IsExpandAll` and applies the new value to every group expander in the tab's list
        /// view. The list view is found by a name built from the tab type, so `Families` looks for
        /// "mFamiliesListView".
        /// </summary>
        public void OnExpandCollapseGroups(UIApplication application, ItemListViewModel itemListViewModel)
        {
            try
            {
                itemListViewModel.IsExpandAll = !itemListViewModel.IsExpandAll;

                var listViewName = $"m{itemListViewModel.TabContentType}ListView";
                var listView = View.mTabControl.FindVisualChildByName<CommandListView>(listViewName);
                // Only `GroupItem` children of the first `StackPanel` found under the list view
                // are visited. When no panel is found, only the flag changes.
                var stackPanel = listView.FindVisualChild<StackPanel>();
                if (stackPanel != null)
                {
                    foreach (var child in stackPanel.Children)
                    {
                        if (child is GroupItem childItem)
                        {
                            var exp = childItem.FindVisualChild<Expander>();
                            if (exp != null)
                            {
                                exp.IsExpanded = itemListViewModel.IsExpandAll;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private bool CanExpandCollapseGroups()
        {
            return true;
        }

        /// <summary>
        /// Toggles the "display this" filter across all detail lists. The tab control is hidden
        /// while the lists refresh and is shown again afterwards.
        /// </summary>
        private void ToggleDisplayThis(UIApplication application)
        {
            try
            {
                SetBusy();

                View.mTabControl.Opacity = 0;
                ViewModel.IsLoadingTabs = true;

                // Turning the filter off makes hidden items visible again and marks every list as
                // having items.
                if (ViewModel.IsViewingDisplayThis)
                {
                    ViewModel.IsViewingDisplayThis = false;

                    foreach (var detailItem in ViewModel.DetailItems)
                    {
                        detailItem.CanSeeHiddenItems = true;
                        detailItem.HasVisibleItems = true;
                        detailItem.RefreshView();
                    }
                }
                else
                {
                    // Turning the filter on hides hidden items. Each list is flagged by whether
                    // any item is visible, and `SelectedTabIndex` ends on the last list that has
                    // one. For lists [none visible, some, some] the index ends at 2.
                    ViewModel.IsViewingDisplayThis = true;

                    var index = 0;
                    foreach (var detailItem in ViewModel.DetailItems)
                    {
                        detailItem.CanSeeHiddenItems = false;

                        if (detailItem.FirstOrDefault(x => x.IsVisible) == null)
                        {
                            detailItem.HasVisibleItems = false;
                        }
                        else
                        {
                            detailItem.HasVisibleItems = true;
                            ViewModel.SelectedTabIndex = index;
                        }
                        detailItem.RefreshView();
                        index++;
                    }
                }

                View.mTabControl.Opacity = 1;
                View.UpdateLayout();
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                SetNotBusy();
                // `IsLoadingTabs` is cleared in the finally, so it resets even when a refresh
                // throws.
                ViewModel.IsLoadingTabs = false;
            }
        }

        private bool CanToggleDisplayThis()
        {
            return true;
        }

        /// <summary>
        /// Starts an in-app drag. Whatever happens, the Revit window is activated again afterwards.
        /// </summary>
        private void OnDrag(UIApplication application, IList items)
        {
            try
            {
                LOG.Debug("Drag started");

                Drag(application, items);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                RevitApp.ActivateRevitWindow();
            }
        }

        /// <summary>
        /// Same as `OnDrag`, but passes `externalDrag` so the drop handler can run directly without
        /// a drag gesture.
        /// </summary>
        public void ExternalDrag(UIApplication application, IList items)
        {
            try
            {
                LOG.Debug("External Drag started");

                Drag(application, items, true);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
            finally
            {
                RevitApp.ActivateRevitWindow();
            }
        }

        /// <summary>
        /// With items, the first one is dropped into the active document. With null items, the
        /// whole source document is dropped, after an upgrade if the file requires one. In that
        /// case the third drop argument is null and `OnDragIdling` is attached to Revit's `Idling`
        /// event for the follow-up work.
        /// </summary>
        private void Drag(UIApplication application, IList items, bool externalDrag = false)
        {
            if (items != null)
            {
                // The document is reset only when items are dragged; the whole-document path uses
                // `_fromDocument` as it stands.
                ResetDocument(application);
            }
            else if (ViewModel.RequiresUpgrade)
            {
                UpgradeFile(application);
            }

            var dropHandler = new DropHandler(PluginService);

            SetBusy();

            _hasDragged = true;
            // The view that was active before the drop is saved, so later code can refer back to
            // it.
            _preDraggedActiveView = application.ActiveUIDocument.ActiveView;

            if (items == null)
            {
                if (externalDrag)
                {
                    dropHandler.Execute(application.ActiveUIDocument, new object[] { ViewModel, _fromDocument, null });
                }
                else
                {
                    UIApplication.DoDragDrop(new object[] { ViewModel, _fromDocument, null }, dropHandler);
                }

                _hasDragged = false;

                SetNotBusy();

                // The handler is attached after the drop call returns, so it runs on a later idle
                // cycle.
                RevitApp.UIControlledApplication.Idling += OnDragIdling;
                return;
            }

            // Only the first dragged item is used; any other items in the list are ignored.
            ViewModel.SelectedItem = _selectedDragItem = items[0] as ItemViewModel;

            Track(Mappings.ITEM_TYPE_MAPPING[_selectedDragItem.ItemType], "Drag", _selectedDragItem.ItemTitle, 1, ViewModel.Title);

            // The drop handler receives the view model, the source document and the item, in this
            // order.
            var param = new object[] { ViewModel, _fromDocument, _selectedDragItem };

            if (_selectedDragItem.ItemType == ItemType.DraftingView)
            {
                // A drafting view is dropped directly when a view with one of the dragged titles
                // already exists in the current document, or when the source view has no reference
                // elements. Otherwise `_postPlaceFileOnDragEvent` is raised to place the file from
                // its path. These paths don't reset `_hasDragged`.
                var draggedViews = GetDraggedViews(_selectedDragItem);

                // Get Drafting View by Id
                var activeDraftingView = _fromDocument.GetDraftingView(element => draggedViews.Select(o => o.Id).Contains(element.Id));

                // Get Drafting View by Name
                var draftingView = _currentActiveView.Document.GetDraftingView(element => draggedViews.Select(o => o.ItemTitle).Contains(element.Name));
                if (draftingView != null)
                {
                    try
                    {
                        LOG.Debug("DoDragDrop called (activeDraftingView != null) for view: " + draftingView.Name);

                        // An external drag executes directly only if `CanExecute` accepts it with
                        // no target element; otherwise it falls back to `DoDragDrop`, just like an
                        // in-app drag.
                        if (externalDrag && dropHandler.CanExecute(application.ActiveUIDocument, param, ElementId.InvalidElementId))
                        {
                            dropHandler.Execute(application.ActiveUIDocument, param);
                        }
                        else
                        {
                            UIApplication.DoDragDrop(param, dropHandler);
                        }
                    }
                    catch (Exception e)
                    {
                        LOG.Error("Failed to drag and drop drafting view - ERROR ", e);
                    }
                    finally
                    {
                        SetNotBusy();
                    }

                    return;
                }
                else if (activeDraftingView != null && !activeDraftingView.ContainsReferenceElements())
                {
                    try
                    {
                        LOG.Debug("DoDragDrop Called (draftingView != null && !referencedElementIds.Any()) on Drafting View '" + activeDraftingView.Name + "'");

                        if (externalDrag && dropHandler.CanExecute(application.ActiveUIDocument, param, ElementId.InvalidElementId))
                        {
                            dropHandler.Execute(application.ActiveUIDocument, param);
                        }
                        else
                        {
                            UIApplication.DoDragDrop(param, dropHandler);
                        }
                    }
                    catch (Exception e)
                    {
                        LOG.Error("Failed to drag and drop drafting view - ERROR ", e);
                    }
                    finally
                    {
                        SetNotBusy();
                    }

                    return;
                }

                // Place file using filepath

                _postPlaceFileOnDragEvent.Raise();
            }
            else if (_selectedDragItem.ItemType == ItemType.FabricationPart)
            {
                // Fabrication parts are placed from the item's path instead of through the drop
                // handler.
                Fabrication.PlaceFabricationPart(application, _selectedDragItem.ItemPath);
            }
            else if (_selectedDragItem.ItemType == ItemType.Material)
            {
                // Dragging a material makes the same `LoadMaterials` call as `OnLoadMaterials`.
                LoadMaterials(application, true, null);
            }
            else
            {
                LOG.Debug("Calling DoDragDrop (Tab != Views)");

                // All remaining item types go through the drop handler. Afterwards `_hasDragged`
                // and the busy state are cleared here, once the drop call returns.
                if (externalDrag && dropHandler.CanExecute(application.ActiveUIDocument, param, ElementId.InvalidElementId))
                {
                    dropHandler.Execute(application.ActiveUIDocument, param);
                }
                else
                {
                    UIApplication.DoDragDrop(param, dropHandler);
                }

                _hasDragged = false;
                SetNotBusy();
            }
        }

        /// <summary>
        /// Loads materials into the active document, with the busy state set for the duration and
        /// any error logged.
        /// </summary>
        public void OnLoadMaterials(UIApplication application)
        {
            try
            {
                SetBusy();

                LoadMaterials(application, true, null);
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

        #endregion Commands
    }
}
