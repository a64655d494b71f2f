/*
 * Builds the detail lists that the content-mode view shows for a Revit file: materials, family and
 * project parameters, family types, views and schedules per sheet, and fabrication parts. Each
 * Build method reads the Revit document or the file system and writes items into collections held
 * by ViewModel. A list's tab is added to ViewModel.DetailItems only when the list has items and
 * the tab is not already there. Errors are caught and logged per item or per step, so one bad
 * element does not stop the rest of the list. BuildRevitParametersList clears the parameter list
 * before rebuilding it, so it can be called again without duplicating items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Media;
using AVAIL.NamedPipe;
using AVAIL.UI.Core.Enums;
using AVAIL.UI.Core.Extensions;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Avail.RevitPlugin.UI.Enums;
using Avail.RevitPlugin.UI.Extensions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Models;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        #region BUILD THE VIEW
        /// <summary>
        /// Adds each material of the document to the Materials list and drops any Group item that
        /// has the same name, so a name shows under one tab only.
        /// </summary>
        private void BuildMaterialsList(UIApplication application, Document document)
        {
            LOG.Debug("Listing materials for " + ViewModel.Filename);
            var materials = document.GetMaterials();
            var viewMaterials = application.ActiveUIDocument.Document.GetMaterials();
            // With no materials the method returns here, so the tab updates at the end are skipped
            // as well.
            if (!materials.Any()) return;
            foreach (var item in materials)
            {
                try
                {
                    var itemViewModel = new ItemViewModel
                    {
                        ItemTitle = item.Name,
                        ItemStatus = ItemStatus.None,
                        ItemType = ItemType.Material,
                        ItemListType = ItemListType.Materials,
                        Category = item.Category.Name,
                        Id = item.Id,
                        UniqueId = item.UniqueId
                    };
                    // Materials are unique by name: a second material with an existing title is
                    // not added, although its Group twin below is still removed.
                    if (!ViewModel.Materials.ListItems.Any(g => g.ItemTitle == item.Name))
                    {
                        ViewModel.Materials.ListItems.Add(itemViewModel);
                    }

                    //  Remove from Groups, if found
                    if (ViewModel.Groups.ListItems.Any(g => g.ItemTitle == item.Name))
                    {
                        var matchedGroupItem = ViewModel.Groups.ListItems.FirstOrDefault(x => x.ItemTitle == item.Name);
                        if (matchedGroupItem != null)
                        {
                            ViewModel.Groups.ListItems.Remove(matchedGroupItem);
                        }
                    }
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to add material item to list - ERROR", e);
                }
            }

            // The Groups tab is removed after the loop, because that loop may have emptied the
            // Groups list.
            if (ViewModel.Materials.Any() && !ViewModel.DetailItems.Contains(ViewModel.Materials)) ViewModel.DetailItems.Add(ViewModel.Materials);

            //  If there are no Groups, remove Groups Tab.
            if (!ViewModel.Groups.Any())
            {
                var groupsTab = ViewModel.DetailItems.FirstOrDefault(x => x.TabContentType == TabContentType.Groups);
                if (groupsTab != null) ViewModel.DetailItems.Remove(groupsTab);
            }
        }

        /// <summary>
        /// Adds one parameter item per family type in SubItemList, then one item per family
        /// parameter value of each type, grouped under the type's name.
        /// </summary>
        private void BuildFamilyTypeParameters(Document document)
        {
            LOG.Debug("START");
            LOG.Debug("Adding Family Types as Parameters");
            // The comparer on this set drops any type item it judges equal to one already
            // collected before the items reach ParametersViewModel.
            var familyParameters = new HashSet<ItemViewModel>(new ItemViewModel.ItemViewModelParameterComparer());
            foreach (var item in ViewModel.SubItemList.ListItems)
            {
                var itemViewModel = new ItemViewModel
                {
                    ParameterKey = "Family Type",
                    ParameterValue = item.ItemTitle,
                    ItemTitle = "Family Type: " + item.ItemTitle,
                    ItemType = ItemType.Parameter,
                    ItemListType = ItemListType.Parameters,
                    Category = " Family Parameters",
                    UniqueId = item.UniqueId
                };
                itemViewModel.SetItemStatus(ViewModel.PriravioParameters);
                familyParameters.Add(itemViewModel);
            }

            foreach (var familyParameter in familyParameters)
            {
                ViewModel.ParametersViewModel.Add(familyParameter);
            }

            LOG.Debug("Adding unique parameters from types");
            var familyManager = document.FamilyManager;
            var currentParameters = new List<string>();
            foreach (FamilyParameter familyParameter in familyManager.Parameters)
            {
                currentParameters.Add(familyParameter.Definition.Name);
            }

            // Parameter names are sorted so that each type lists its parameters in alphabetical
            // order.
            currentParameters.Sort();

            var count = 0;
            foreach (FamilyType type in familyManager.Types)
            {
                // The check runs before the increment, so types 0 to 100 are processed (101 in
                // all) and the method returns when it reaches the 102nd.
                if (count > 100) return;
                var ident = type.Name.Trim();
                // A type with a blank name is grouped under the document title instead, since
                // ident becomes the item's Category.
                if (string.IsNullOrEmpty(type.Name.Trim())) ident = document.Title;
                foreach (var paramKeyName in currentParameters)
                {
                    try
                    {
                        var d = familyManager.get_Parameter(paramKeyName);
                        var paramValue = FamilyUtils.GetParameterInformation(type, d);
                        // Parameters with no value for this type are skipped.
                        if (paramValue == null) continue;

                        // Only String, Double and Integer storage types produce items; any other
                        // storage type is ignored.
                        if (d.StorageType == StorageType.String ||
                            d.StorageType == StorageType.Double ||
                            d.StorageType == StorageType.Integer)
                        {
                            BuildParameterItem(paramKeyName, paramValue, ident);
                            // Values that read "True" or "False" get a second item so they can be
                            // searched by parameter name: a parameter "Shared" valued "True"
                            // yields "Shared: True" and "Family Type Parameter: Shared (True)".
                            if (string.Equals(paramValue, "True") || string.Equals(paramValue, "False"))
                            {
                                var parameterKey = "Family Type Parameter";
                                paramValue = paramKeyName + " (" + paramValue + ")";
                                BuildParameterItem(parameterKey, paramValue, ident);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one parameter is logged and the loop moves on to the next
                        // parameter of the same type.
                        LOG.Error("Failed to add parameter from type - ERROR ", e);
                    }
                }

                count++;
            }
        }

        /// <summary>
        /// Adds family-level items (category, Revit version and the built-in RFA parameters) under
        /// " Family Parameters", each step guarded so that one failure skips only that item.
        /// </summary>
        private void BuildFamilyParameters(Document document)
        {
            //  Family Category
            try
            {
                LOG.Debug("Adding Family Category Parameter");
                // A document whose OwnerFamily or FamilyCategory cannot be read lands in the catch
                // below, and the category item is not added.
                BuildParameterItem("Revit Category", document.OwnerFamily.FamilyCategory.Name, " Family Parameters");
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add Family parameter - ERROR ", e);
            }

            //  Revit Version
            try
            {
                LOG.Debug("Adding Revit Version Parameter");
                var paramValue = string.Format("Revit {0}", ViewModel.FileYear);
                BuildParameterItem("Revit Version", paramValue, " Family Parameters");
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add Revit Version Parameter - ERROR ", e);
            }

            //  Built-In Parameter from RVT_BUILT_IN_FAMILY_PARAMETERS
            foreach (var param in RevitApp.BUILT_IN_RFA_PARAMETERS)
            {
                LOG.Debug($"RFA BuiltInParameter '{param}'");
                // The null-conditional makes a missing OwnerFamily skip every built-in parameter
                // instead of throwing.
                var parameter = document.OwnerFamily?.get_Parameter(param);
                if (parameter == null || !parameter.HasValue) continue;
                var paramValue = FamilyUtils.GetParameterInformation(parameter, document);
                if (!string.IsNullOrEmpty(paramValue))
                {
                    try
                    {
                        var parameterKey = parameter.Definition.Name;
                        // The "Host" parameter arrives as an integer; casting it to
                        // FamilyHostingBehavior shows the enum name, and an integer with no
                        // matching member prints as its digits.
                        if (parameterKey == "Host" && int.TryParse(paramValue, out var iValue))
                        {
                            paramValue = ((FamilyHostingBehavior) iValue).ToString();
                        }

                        BuildParameterItem(parameterKey, paramValue, " Family Parameters");
                        // Same boolean handling as for type parameters, keyed "Family Parameter".
                        if (string.Equals(paramValue, "True") || string.Equals(paramValue, "False"))
                        {
                            parameterKey = "Family Parameter";
                            paramValue = parameter.Definition.Name + " (" + paramValue + ")";
                            BuildParameterItem(parameterKey, paramValue, " Family Parameters");
                        }
                    }
                    catch (Exception e)
                    {
                        LOG.Error("RFA BuiltInParameter - ERROR ", e);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the Revit version and the project's built-in RVT parameters under "Project
        /// Parameters".
        /// </summary>
        private void BuildProjectParameters(Document document)
        {
            //  Revit Version
            try
            {
                var paramValue = string.Format("Revit {0}", ViewModel.FileYear);
                BuildParameterItem("Revit Version", paramValue, "Project Parameters");
            }
            catch (Exception e)
            {
                LOG.Error("Revit Version - ERROR ", e);
            }

            foreach (var param in RevitApp.BUILT_IN_RVT_PARAMETERS)
            {
                var built_in_param = document.ProjectInformation.get_Parameter(param);
                if (built_in_param == null || !built_in_param.HasValue) continue;
                // An empty or null value here is dropped silently by BuildParameterItem.
                var paramValue = FamilyUtils.GetParameterInformation(built_in_param, document);
                try
                {
                    BuildParameterItem(built_in_param.Definition.Name, paramValue, "Project Parameters");
                }
                catch (Exception e)
                {
                    LOG.Error("Failed to add RVT BuiltInParameter - ERROR", e);
                }
            }
        }

        /// <summary>
        /// Creates one parameter item titled "key: value", sets its status against
        /// ViewModel.PriravioParameters and appends it to ParametersViewModel; items with an empty
        /// key or value are not created.
        /// </summary>
        private void BuildParameterItem(string parameterKey, string parameterValue, string itemCategory)
        {
            if (string.IsNullOrEmpty(parameterKey) || string.IsNullOrEmpty(parameterValue)) return;
            var itemViewModel = new ItemViewModel
            {
                ParameterKey = parameterKey,
                ParameterValue = parameterValue,
                ItemTitle = parameterKey + ": " + parameterValue,
                ItemType = ItemType.Parameter,
                ItemListType = ItemListType.Parameters,
                Category = itemCategory
            };
            itemViewModel.SetItemStatus(ViewModel.PriravioParameters);
            ViewModel.ParametersViewModel.Add(itemViewModel);
        }

        /// <summary>
        /// Rebuilds the parameter tab from scratch. It needs ContentDto.Parameters to be non-null;
        /// otherwise the existing list is left untouched and a warning is logged.
        /// </summary>
        private void BuildRevitParametersList(Document document)
        {
            if (ViewModel.ContentDto != null && ViewModel.ContentDto.Parameters != null)
            {
                ViewModel.ParametersViewModel.Clear();
                // Family documents get family-level items first, then type items; a non-family
                // document gets items only when FileType is Project.
                if (document.IsFamilyDocument)
                {
                    BuildFamilyParameters(document);
                    BuildFamilyTypeParameters(document);
                }
                else if (ViewModel.FileType == RevitFileType.Project)
                {
                    BuildProjectParameters(document);
                }

                if (ViewModel.ParametersViewModel.HasItems && !ViewModel.DetailItems.Contains(ViewModel.ParametersViewModel))
                    ViewModel.DetailItems.Add(ViewModel.ParametersViewModel);
            }
            else
            {
                LOG.Warn("ViewModel.Content OR ViewModel.Content.Parameters is NULL!");
            }
        }

        /// <summary>
        /// Creates the list item for one family type, links it to parentListItem and returns it; a
        /// blank type name or a failure returns an empty ItemViewModel that is not added to the
        /// parent.
        /// </summary>
        private ItemViewModel BuildFamilyTypeListItem(Document activeDoc, FamilySymbol symbol, ItemViewModel parentListItem)
        {
            var symbolImg = new System.Windows.Media.Imaging.BitmapImage();
            if (ViewModel.ImageSource != null)
            {
                if (ViewModel.ImageSource is ImageSource src) src.ToBitmapImage();
            }
            var listItem = new ItemViewModel();
            try
            {
                if (!symbol.Name.Trim().Equals(string.Empty))
                {
                    // Looks up the same family by name in the active document, then the type by
                    // name inside it; a match marks the item NativeExists and stores its id as
                    // CurrentCopiedId.
                    var existingFamilyType = activeDoc.GetExistingFamilyInProject(symbol.Family.Name);
                    var existingSymbol = activeDoc.FindFamilySymbolByFamily(existingFamilyType, x => x.Name == symbol.Name);

                    listItem = new ItemViewModel
                    {
                        Id = symbol.Id,
                        ItemTitle = symbol.Name,
                        ItemType = parentListItem.ItemType == ItemType.NestedFamily
                            ? ItemType.NestedFamilyType
                            : ItemType.FamilyType,
                        ItemListType = ItemListType.FamilyTypes,
                        Category = "Types",
                        TypeId = symbol.GetTypeId(),
                        CurrentCopiedId = existingSymbol?.Id,
                        UniqueId = symbol.UniqueId
                    };
                    System.Windows.Media.Imaging.BitmapImage img = null;
                    try
                    {
                        img = FamilyUtils.GetTypeImage(symbol);
                    }
                    catch (Exception ex1)
                    {
                        // A failed preview is logged and the item keeps a null image instead of
                        // being dropped.
                        LOG.Error(
                            "Unable to extract Image from FamilySymbol " + symbol.Name + " in Family " + parentListItem.ItemTitle + " - ERROR ",
                            ex1);
                    }
                    listItem.ItemImage = img;
                    //  Set unique family type status
                    listItem.ItemStatus = existingSymbol == null ? ItemStatus.None : ItemStatus.NativeExists;
                    listItem.FamilySymbol = symbol;
                    // The family category's integer id is cast straight to BuiltInCategory.
                    listItem.BuiltInCategory = (BuiltInCategory) symbol.Family.FamilyCategory.Id.IntegerValue;
                    listItem.Parent = parentListItem;
                    parentListItem.Children.Add(listItem);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add family type '" + symbol.Name + "' to list. ERROR ", e);
            }

            return listItem;
        }

        /// <summary>
        /// Rebuilds a family's type children and SubItemList, then sets the family's status and
        /// count.
        /// </summary>
        private void BuildFamilyTypesList(Document activeDoc, ItemViewModel familyItem, Family family)
        {
            familyItem.Children?.Clear();
            var familySymbols = family.GetFamilySymbols();
            foreach (var symbol in familySymbols)
            {
                BuildFamilyTypeListItem(activeDoc, symbol, familyItem);
            }
            // The Remove-then-Add keyed on Id replaces a stale entry with the fresh item, which
            // moves that entry to the end of SubItemList.
            foreach (var item in familyItem.Children)
            {
                var existingItem = familyItem.SubItemList.FirstOrDefault(x => x.Id == item.Id);
                if (existingItem == null)
                {
                    familyItem.SubItemList.Add(item);
                }
                else
                {
                    familyItem.SubItemList.Remove(existingItem);
                    familyItem.SubItemList.Add(item);
                }
                // The title is set inside the loop, so a family with no listed types keeps its
                // previous ParentItemTitle.
                familyItem.SubItemList.ParentItemTitle = $"{familyItem.ItemTitle} Types";
            }

            //  Set parent family status
            if (!family.IsEditable && family.IsInPlace)
            {
                familyItem.ItemStatus = ItemStatus.NonEditable;
            }
            else
            {
                //  Set Status
                familyItem.ItemStatus =
                    familyItem.CurrentCopiedId != null ? ItemStatus.NativeExists : ItemStatus.None;
                TrySetElementFromMapping(activeDoc, familyItem);
            }
            //  Determine if there are images to show
            var imageCount = familyItem.SubItemList.Count(x => !string.IsNullOrEmpty(x.ImagePath) || x.ItemImage != null);
            familyItem.SubItemList.ViewMode = ViewMode.List;
            // InstanceCount counts SubItemList, which can still hold entries from earlier calls
            // whose ids differ from the current types.
            familyItem.InstanceCount = familyItem.SubItemList.Count();
        }

        /// <summary>
        /// Lists the views and schedules placed on a sheet as children of its item and mirrors them
        /// into SubItemList.
        /// </summary>
        private void BuildViewsOnSheetList(ItemViewModel sheetListItem, ViewSheet sheet)
        {
            sheetListItem.Children?.Clear();

            //  Get the assigned schedules
            var viewIdsOnSheet = sheet.GetAllPlacedViews().ToList();
            var schedulesOnSheet = sheet.GetSchedules();
            //  Iterate over the views
            foreach (var viewId in viewIdsOnSheet)
            {
                //  Find matching ViewModel
                var view = ViewModel.Views.FirstOrDefault(x => x.Id == viewId);
                // Placed views with no matching item in ViewModel.Views are skipped, so the sheet
                // shows only views already listed elsewhere.
                if (view == null) continue;
                // Parent is set on the shared view item before it is wrapped for this sheet.
                view.Parent = sheetListItem;
                sheetListItem.Children.Add(new ItemViewModel(view));
            }

            //  Iterate over the schedules
            foreach (var schedule in ViewModel.Schedules.Where(x => schedulesOnSheet.Any(t => t.Id == x.Id)))
            {
                schedule.Parent = sheetListItem;
                sheetListItem.Children.Add(new ItemViewModel(schedule));
            }

            //  Add to the subitemlist for crossreferening
            foreach (var item in sheetListItem.Children)
            {
                var existingItem = sheetListItem.SubItemList.FirstOrDefault(x => x.Id == item.Id);
                // Each child is made visible as it is merged, and an existing entry with the same
                // Id is replaced and moved to the end.
                item.IsVisible = true;
                if (existingItem == null)
                {
                    sheetListItem.SubItemList.Add(item);
                }
                else
                {
                    sheetListItem.SubItemList.Remove(existingItem);
                    sheetListItem.SubItemList.Add(item);
                }
                sheetListItem.SubItemList.ParentItemTitle = $"{sheetListItem.ItemTitle} > Views";
            }
        }

        /// <summary>
        /// Lists fabrication part files found for ViewModel.Filepath, one item per file name, then
        /// shows the tab and copies parts already loaded in the fabrication configuration.
        /// </summary>
        private void BuildFabricationPartsList()
        {
            LOG.Debug("Listing fabrication parts for " + ViewModel.Filename);
            var parts = Fabrication.GetFabricationParts(ViewModel.Filepath);
            foreach (var item in parts)
            {
                // Parts are unique by file name without extension, so two files with the same name
                // in different folders give one item.
                var existing =
                    ViewModel.FabricationPartsList.FirstOrDefault(
                        x => x.ItemTitle == Path.GetFileNameWithoutExtension(item));
                if (existing == null)
                {
                    existing = new ItemViewModel
                    {
                        Id = new ElementId(ViewModel.SubItemList.Count()),
                        ItemTitle = Path.GetFileNameWithoutExtension(item),
                        ItemType = ItemType.FabricationPart,
                        ItemListType = ItemListType.FabricationParts,
                        Category = new DirectoryInfo(item).Parent.Name,
                        ItemPath = item
                    };
                    // A PNG with the same path and name beside the part file, such as
                    // ".../Ducts/Elbow.png", becomes its thumbnail.
                    var img = Path.ChangeExtension(item, ".png");
                    if (File.Exists(img)) existing.ImagePath = img;
                    ViewModel.FabricationPartsList.Add(existing);
                }
            }

            ViewModel.FabricationPartsList.ParentItemTitle = "Fabrication Parts";
            // CurrentPage goes up on every call.
            ViewModel.FabricationPartsList.CurrentPage++;
            ViewModel.FabricationPartsList.TabContentType = TabContentType.FabricationParts;
            ViewModel.FabricationPartsList.ViewMode = ViewMode.Thumbnail;
            if (ViewModel.FabricationPartsList.Any() && !ViewModel.DetailItems.Contains(ViewModel.FabricationPartsList)) ViewModel.DetailItems.Add(ViewModel.FabricationPartsList);
            ViewModel.SelectedTabIndex = 0;
            RestoreAlreadyLoadedParts(RevitApp.UIApplication);
        }

        /// <summary>
        /// For each item file loaded in the current fabrication configuration, finds the listed
        /// part whose title matches the loaded file's name, ignoring case, and copies that part's
        /// file into the configuration.
        /// </summary>
        private void RestoreAlreadyLoadedParts(UIApplication application)
        {
            try
            {
                var fabricationConfig = Fabrication.GetValidFabricationConfiguration(application);
                //  Restore any already loaded items
                if (fabricationConfig == null) return;
                fabricationConfig.ReloadConfiguration();
                foreach (var part in fabricationConfig.GetAllLoadedItemFiles())
                {
                    string fullPath = ViewModel.FabricationPartsList
                        .FirstOrDefault(item => 
                            item.ItemTitle.Equals(Path.GetFileNameWithoutExtension(part.Identifier), StringComparison.InvariantCultureIgnoreCase))?.ItemPath;
                    if (string.IsNullOrWhiteSpace(fullPath))
                        continue;
                    Fabrication.CopyFileToConfiguration(fabricationConfig, fullPath);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure ends the loop and is logged, so parts after the failing one are not
                // copied.
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Marks the item Exists when one of its mapped element ids resolves in the active
        /// document; with several matches, the last one to resolve becomes CurrentCopiedId.
        /// </summary>
        private void TrySetElementFromMapping(Document activeDocument, ItemViewModel itemViewModel)
        {
            var mappedItemIds = ViewModel.TryFindItemMapping(itemViewModel.Id);
            // When no mapped id resolves, the status set by the caller stays in place.
            if (mappedItemIds.Count > 0)
            {
                foreach (var itemId in mappedItemIds)
                {
                    Element mappedItem = activeDocument.GetElement(itemId);
                    if (mappedItem != null)
                    {
                        itemViewModel.ItemStatus = ItemStatus.Exists;
                        itemViewModel.CurrentCopiedId = mappedItem.Id;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Records the search with the tab's mapped name, the search text and the number of
        /// results; a tab with no mapping throws, and that failure is logged instead of
        /// interrupting the search.
        /// </summary>
        private void OnSearchComplete(UIApplication application, ItemListViewModel listViewModel)
        {
            try
            {
                Track(Mappings.TAB_CONTENT_TYPE_MAPPING[ViewModel.SelectedTab], "Search", listViewModel.TextSearch, listViewModel.ListCollectionView.Count, force: true);
            }
            catch (Exception e)
            {
                LOG.Error(e);
            }
        }

        private bool CanSearchComplete()
        {
            return true;
        }
    }
}
